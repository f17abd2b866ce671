/*
 * Stores a client record: patient number, name, address, birthday as text, telephone, a key and
 * eight extra text fields. The core fields are read and written under the JSON names given in
 * their Newtonsoft.Json attributes. It extends BaseItem for the local Id and sync state, and it
 * relates to a list of Document records. Properties marked Ignore are display strings built from
 * the stored names, address and number, and are not stored.
 */
using Newtonsoft.Json;
using PeltaVex.Infrastructure.Models.Base;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PeltaVex.Core.Models.DataBase {
    public class Client : BaseItem {
        [JsonProperty("patientnummer")]
        public int PatientId { get; set; }

        [JsonProperty("vorname")]
        public string Firstname { get; set; }

        [JsonProperty("nachname")]
        public string Lastname { get; set; }

        [JsonProperty("strasse")]
        public string Street { get; set; }

        [JsonProperty("plz")]
        public string Zipcode { get; set; }

        [JsonProperty("ort")]
        public string City { get; set; }

        [JsonProperty("geburtsdatum")]
        public string Birthday { get; set; }

        [JsonProperty("nickname")]
        public string Nickname { get; set; }

        [JsonProperty("telefon")]
        public string Telephone { get; set; }

        [JsonProperty("schluessel")]
        public string Key { get; set; }

        public string Ext1 { get; set; }

        public string Ext2 { get; set; }

        public string Ext3 { get; set; }

        public string Ext4 { get; set; }

        public string Ext5 { get; set; }

        public string Ext6 { get; set; }

        public string Ext7 { get; set; }

        public string Ext8 { get; set; }

        /// <summary>
        /// SQLite-Net Extensions handles this relation with all cascade operations enabled, so the
        /// list is not a column of this table.
        /// </summary>
        [OneToMany(CascadeOperations = CascadeOperation.All)]
        public List<Document> DocumentList { get; set; }

        /// <summary>
        /// C# concatenation turns a null part into an empty string, so a null Lastname yields ", "
        /// followed by the first name.
        /// </summary>
        [Ignore]
        public string FullnameWithComma => Lastname + ", " + Firstname;

        [Ignore]
        public string CleanFirstname {
            get {
                if (string.IsNullOrEmpty(Firstname)) {
                    return string.Empty;
                }

                // A missing bracket gives -1, and a bracket at the very start gives 0; both cases
                // fall into the check below and return the name unchanged.
                var bracketIndex = Firstname.LastIndexOf("(");
                if (bracketIndex < 1) {
                    return Firstname;
                }

                // Cuts at bracketIndex - 1, which also drops the character just before the
                // bracket. For example, "Ab (c)" has its bracket at 3, so Substring(0, 2) returns
                // "Ab".
                return Firstname.Substring(0, bracketIndex - 1);
            }
        }

        [Ignore]
        public string Fullname => Firstname + " " +  Lastname;
        
        [Ignore]
        public string ZipcodeAndCity => Zipcode + " " + City;

        /// <summary>
        /// The patient number as text, for display.
        /// </summary>
        [Ignore]
        public string IdString => PatientId.ToString();

        public Client() {
        }

        public Client(int id, int patientId, string firstname, string lastname, string street, string zipcode,
            string city, string birthday, string nickname, string telephone, string key,
            string ext1,
            string ext2, string ext3, string ext4, string ext5, string ext6, string ext7, string ext8) {
            Id = id;
            PatientId = patientId;
            Firstname = firstname;
            Lastname = lastname;
            Street = street;
            Zipcode = zipcode;
            City = city;
            Birthday = birthday;
            Nickname = nickname;
            Telephone = telephone;
            Key = key;

            Ext1 = ext1;
            Ext2 = ext2;
            Ext3 = ext3;
            Ext4 = ext4;
            Ext5 = ext5;
            Ext6 = ext6;
            Ext7 = ext7;
            Ext8 = ext8;
        }
    }
}
