using System;
using JetBrains.Annotations;

namespace PeltaVex.Core.Annotations {
    /// <summary>
    /// Indicates that the value of the marked element could be <c>null</c> sometimes,
    /// so the check for <c>null</c> is necessary before its usage
    /// </summary>
    /// <example><code>
    /// [CanBeNull] public object Test() { return null; }
    /// public void UseTest() {
    ///   var p = Test();
    ///   var s = p.ToString(); // Warning: Possible 'System.NullReferenceException'
    /// }
    /// </code></example>
    [AttributeUsage(
        AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
        AttributeTargets.Delegate | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class CanBeNullAttribute : Attribute { }

    /// <summary>
    /// Indicates that the value of the marked element could never be <c>null</c>
    /// </summary>
    /// <example><code>
    /// [NotNull] public object Foo() {
    ///   return null; // Warning: Possible 'null' assignment
    /// }
    /// </code></example>
    [AttributeUsage(
        AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
        AttributeTargets.Delegate | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class NotNullAttribute : Attribute { }

    /// <summary>
    /// Indicates that a method does not make any observable state changes.
    /// The same as <c>System.Diagnostics.Contracts.PureAttribute</c>
    /// </summary>
    /// <example><code>
    /// [Pure] private int Multiply(int x, int y) { return x * y; }
    /// public void Foo() {
    ///   const int a = 2, b = 2;
    ///   Multiply(a, b); // Waring: Return value of pure method is not used
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class PureAttribute : Attribute { }

    /// <summary>
    /// Annotation for a method or constructor that takes a composite format string. The constructor
    /// argument names the parameter that holds the format, so format items can be checked against
    /// the arguments that follow it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class StringFormatMethodAttribute: Attribute {
        /// <summary>
        /// The name given here must match a parameter of the marked method exactly. A wrong name
        /// simply matches no parameter.
        /// </summary>
        public StringFormatMethodAttribute(string formatParameterName) {
            FormatParameterName = formatParameterName;
        }

        public string FormatParameterName { get; private set; }
    }

    /// <summary>
    /// Indicates that the marked parameter receives the name of a parameter of the calling method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
    public sealed class InvokerParameterNameAttribute : Attribute { }

    /// <summary>
    /// Indicates that the marked method raises a property change notification.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute {
        /// <summary>
        /// With no argument, the property name is taken from the parameter marked with
        /// InvokerParameterName, or from the caller.
        /// </summary>
        public NotifyPropertyChangedInvocatorAttribute() { }
        /// <summary>
        /// Use this overload when the method receives the changed property's name through a
        /// parameter other than the default one.
        /// </summary>
        public NotifyPropertyChangedInvocatorAttribute(string parameterName) {
            ParameterName = parameterName;
        }

        public string ParameterName { get; private set; }
    }

    /// <summary>
    /// Indicates that the value of marked element should be localized
    /// </summary>
    /// <example><code>
    /// [LocalizationRequiredAttribute] public string Foo = "foo"; // Warning: Localizable value
    /// </code></example>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class LocalizationRequiredAttribute : Attribute {
        /// <summary>
        /// The parameterless form means localization is required. It is the same as passing true.
        /// </summary>
        public LocalizationRequiredAttribute() : this(true) { }
        public LocalizationRequiredAttribute(bool required) {
            Required = required;
        }

        public bool Required { get; private set; }
    }

    /// <summary>
    /// Indicates that values of the marked type must not be compared with the equality operators.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
    public sealed class CannotApplyEqualityOperatorAttribute : Attribute { }

    /// <summary>
    /// Indicates that the value is a path relative to a certain path base parameter(property).
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
    public class PathReferenceAttribute: Attribute {
        /// <summary>
        /// The parameterless form leaves BasePath null, even though the property is marked NotNull.
        /// </summary>
        public PathReferenceAttribute() { }
        /// <summary>
        /// The base path is itself a path reference, so analysis can resolve it too.
        /// </summary>
        public PathReferenceAttribute([PathReference] string basePath) {
            BasePath = basePath;
        }

        [NotNull] public string BasePath { get; private set; }
    }

    /// <summary>
    /// PublicAPI marks code that is used from outside, so analysis does not report it as unused.
    /// The comment is optional and stays null when the parameterless constructor is used.
    /// </summary>
    [MeansImplicitUse]
    public sealed class PublicAPIAttribute : Attribute {
        [NotNull] public string Comment { get; private set; }

        public PublicAPIAttribute() { }
        public PublicAPIAttribute([NotNull] string comment) {
            Comment = comment;
        }
    }

    /// <summary>
    /// Tells code analysis engine if the parameter is completely handled when the invoked method is on stack.
    /// If the parameter is a delegate, indicates that delegate is executed while the method is executed.
    /// If the parameter is an enumerable, indicates that it is enumerated while the method is executed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
    public sealed class InstantHandleAttribute : Attribute { }

    /// <summary>
    /// When applied to a target attribute, specifies a requirement for any type marked
    /// with the target attribute to implement or inherit specific type or types.
    /// </summary>
    /// <example><code>
    /// [BaseTypeRequired(typeof(IComponent)] // Specify requirement
    /// public class ComponentAttribute : Attribute {}
    /// [Component] // ComponentAttribute requires implementing IComponent interface
    /// public class MyComponent : IComponent {}
    /// </code></example>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    [BaseTypeRequired(typeof(Attribute))]
    public sealed class BaseTypeRequiredAttribute : Attribute {
        /// <summary>
        /// Any type that carries the target attribute must derive from or implement baseType.
        /// </summary>
        public BaseTypeRequiredAttribute([NotNull] Type baseType) {
            BaseType = baseType;
        }
        [NotNull] public Type BaseType { get; private set; }
    }

    /// <summary>
    /// ASP.NET MVC attribute that allows ReSharper to resolve areas in "Area" attribute not only from string constants
    /// but also from variables/fields, which have <see cref="AspMvcAreaAttribute"/> applied
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcAreaAttribute : PathReferenceAttribute {
        /// <summary>
        /// Inherits from PathReferenceAttribute, so an area name is also treated as a path
        /// reference.
        /// </summary>
        public AspMvcAreaAttribute() { }
        public AspMvcAreaAttribute([NotNull] string anonymousProperty) {
            AnonymousProperty = anonymousProperty;
        }

        /// <summary>
        /// Property syntax : name
        /// </summary>
        [NotNull] public string AnonymousProperty { get; private set; }
    }

    /// <summary>
    /// ASP.NET MVC attribute that allows ReSharper to resolve controller name in Controller, Action, RenderAction,
    /// RouteUrl, RedirectToAction, RedirectToActionPermanent, and other methods. If applied to a parameter,
    /// resolves to controller name from parameter value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcControllerAttribute : Attribute {
        public AspMvcControllerAttribute() { }
        public AspMvcControllerAttribute([NotNull] string anonymousProperty) {
            AnonymousProperty = anonymousProperty;
        }

        /// <summary>
        /// Property syntax : controller name
        /// </summary>
        [NotNull] public string AnonymousProperty { get; private set; }
    }

    /// <summary>
    /// ASP.NET MVC attribute that allows ReSharper to resolve names of masters on a parameter
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcMasterAttribute : Attribute {}

    /// <summary>
    /// ASP.NET MVC attribute that allows ReSharper to resolve view names in methods
    /// (such as View, Content, Partial, RenderPartial)
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute {}

    /// <summary>
    /// ASP.NET MVC attribute that allows ReSharper to resolve names of views on methods and parameters
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcViewAttribute : PathReferenceAttribute {}

    /// <summary>
    /// ASP.NET MVC attribute that allows ReSharper to resolve names of model in corresponding
    /// strongly-typed views
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcModelTypeAttribute : Attribute {}

    /// <summary>
    /// Allows ReSharper to resolve names and controller names in strongly-typed calls
    /// to Html.Action, ActionLink methods
    /// </summary>
    /// <remarks>Use it on method, to specify current action</remarks>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcActionAttribute : Attribute {
        public AspMvcActionAttribute() { }
        public AspMvcActionAttribute([NotNull] string anonymousProperty) {
            AnonymousProperty = anonymousProperty;
        }

        /// <summary>
        /// Property syntax : action name
        /// </summary>
        [NotNull] public string AnonymousProperty { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
    public sealed class AspMvcActionSelectorAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class AspMvcSupressViewErrorAttribute: Attribute {}

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcDisplayTemplateAttribute : Attribute {}

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcEditorTemplateAttribute : Attribute {}

    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcTemplateAttribute : Attribute {}

    /// <summary>
    /// Assembly-level attribute, which may be repeated once per format. The format string is not
    /// kept in a property; it exists only in the attribute's usage metadata.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcMasterLocationFormatAttribute : Attribute {
        public AspMvcMasterLocationFormatAttribute(string format) { }
    }

    /// <summary>
    /// Same pattern as the master location format: assembly-level, repeatable, and the format is
    /// not stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute {
        public AspMvcAreaMasterLocationFormatAttribute(string format) { }
    }

    /// <summary>
    /// Same pattern: assembly-level, repeatable, and the format is not stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcPartialViewLocationFormatAttribute : Attribute {
        public AspMvcPartialViewLocationFormatAttribute(string format) { }
    }

    /// <summary>
    /// Same pattern: assembly-level, repeatable, and the format is not stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute {
        public AspMvcAreaPartialViewLocationFormatAttribute(string format) { }
    }

    /// <summary>
    /// Same pattern: assembly-level, repeatable, and the format is not stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcViewLocationFormatAttribute : Attribute {
        public AspMvcViewLocationFormatAttribute(string format) { }
    }

    /// <summary>
    /// Same pattern: assembly-level, repeatable, and the format is not stored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaViewLocationFormatAttribute : Attribute {
        public AspMvcAreaViewLocationFormatAttribute(string format) { }
    }

    /// <summary>
    /// Razor attribute. Indicates that the marked parameter or method is a Razor section.
    /// Use this attribute for custom wrappers similar to <c>System.Web.WebPages.WebPageBase.RenderSection(String)</c>
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
    public sealed class RazorSectionAttribute : Attribute {
        public RazorSectionAttribute() { }
    }
}
