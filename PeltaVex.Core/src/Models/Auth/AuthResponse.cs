/*
 * Plain request and response shapes for authentication, push settings, backend entries and file
 * lists, with no logic of their own. Property names are kept exactly as written, mostly in lower
 * and snake case. Renaming one therefore changes the name that any name-based serializer reads or
 * writes. Strings start as null and ints as zero unless an initializer says otherwise.
 */
using System.Collections.Generic;


namespace PeltaVex.Core.Models.Auth
{
    public class AuthMarkByMessage
    {
        public string user_id { get; set; }
        public string password { get; set; }
        public string mid { get; set; }
    }

    public class AuthMarkByStaff
    {
        public string user_id { get; set; }
        public string password { get; set; }
        public string sid { get; set; }
    }

    public class AuthRequest
    {
        public string user_id { get; set; }
        public string password { get; set; }
    }

    public class AuthResponse
    {
        public string accesstoken { get; set; }
        public int api_version { get; set; }
        /// <summary>
        /// Capitalised, unlike api_version beside it, so a case-sensitive name match needs
        /// "Api_revision" exactly.
        /// </summary>
        public int Api_revision { get; set; }
        public string displayname { get; set; }
        public string initials { get; set; }
        public string company { get; set; }
        public string team { get; set; }
        /// <summary>
        /// Starts as true on construction and stays true whenever nothing assigns it.
        /// </summary>
        public bool instantsync { get; set; } = true;
    }

    public class AuthSetPush
    {
        public string user_id { get; set; }
        public string password { get; set; }
        public string push_to { get; set; }
        public string visibility { get; set; }
        public string message { get; set; }
        public string command { get; set; }
    }

    public class AuthSetToken
    {
        public string user_id { get; set; }
        public string password { get; set; }
        public string push_token { get; set; }
        public string company_id { get; set; }
    }

    public class AuthUserRequest
    {
        public string user_id { get; set; }
    }

    public class AuthUserResponse
    {
        /// <summary>
        /// Capitalised, unlike the other fields in this file, and false until set.
        /// </summary>
        public bool User_exists { get; set; }
    }

    public class BackendData
    {
        public int Id { get; set; }
        public string Url { get; set; }
        public string Planning_Method { get; set; }

    }

    public class DataList
    {
        /// <summary>
        /// Null until assigned; no empty list is created.
        /// </summary>
        public List<string> files { get; set; }
    }
}
