/*
 * Attaches a publication kind to any code element, and because several marks are allowed, one
 * element can carry more than one kind. The parameterless constructor chains to the one taking a
 * kind, passing None, so the kind is set in a single place and cannot be changed afterwards.
 */
using System;

namespace SYMETRO.Entities
{
    /// <summary>
    /// Marks a class or member with how far it is published to third parties. It carries the mark
    /// only; nothing in the program reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class ThirdPartyPublicationAttribute : Attribute
    {
        /// <summary>
        /// The kinds a mark can name. Each member's value follows its position in the list.
        /// </summary>
        public enum enumType
        {
            /// <summary>
            /// Being first, None has the value 0, which is also what default(enumType) gives.
            /// </summary>
            None,
            Builder,
            CCS,
            checkedExportingAssembly,
            Clean,
            CommonPublication,
            CompleteMethod,
            CurriculumPlanning,
            customreport,
            DirectoryOnly,
            EXCLUDE,
            Export,
            Full,
            FullInterface,
            Ignore,
            IncludeInSDK,
            InformationDomains,
            INVALID_OBJECT_NAME_WILL_BE_REPLACED,
            LocalAndRegional,
            MachineTranslation,
            MayCall,
            MicrosoftC_Sharp_Browse,
            No,
            NonEntities,
            NoSupport,
            notForPublication,
            NotPublished,
            Open,
            OpenGenericScriptable,
            PackageWithPrice,
            Partial,
            PDF,
            Permitted,
            PHASE1,
            Process,
            Prod,
            Public,
            /// <summary>
            /// PUBLIC and Public are separate members because C# names are case-sensitive. The same
            /// holds for the PUBLISH and published forms below, so each spelling has its own value.
            /// </summary>
            PUBLIC,
            PublicMethods,
            PUBLISH,
            Publish,
            Publishable,
            published,
            PUBLISHED,
            Published,
            RecordLevelClass,
            Required,
            SCHOOL_ADMINISTRATION,
            ScriptingOnly,
            SharedLibrary,
            Single,
            supported,
            SYMETROSchools,
            THIRD_PARTY_APPLICATION,
            TPP_PUBLIC,
            Type,
            uncheckedExportingAssembly,
            UsedInThirdPartyPage,
            USER_INTERFACE,
            WSDL,
            YesWithinProduct,
        }

        /// <summary>A mark that names no particular kind of publication.</summary>
        public ThirdPartyPublicationAttribute() : this(enumType.None)
        {
        }

        public ThirdPartyPublicationAttribute(enumType type)
        {
            Type = type;
        }

        /// <summary>
        /// The private setter means a mark keeps the kind its constructor was given.
        /// </summary>
        public enumType Type { get; private set; }
    }
}
