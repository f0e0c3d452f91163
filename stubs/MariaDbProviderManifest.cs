// Stand-in for an EF6 provider for MariaDB, which no registry serves: the store types the model needs.
using System.Collections.Generic;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Xml;

namespace MariaDbProvider
{
    public class MariaDbProviderManifest : DbXmlEnabledProviderManifest
    {
        const string Xml = @"<ProviderManifest Namespace=""MariaDB"" xmlns=""http://schemas.microsoft.com/ado/2006/04/edm/providermanifest""><Types>
<Type Name=""int"" PrimitiveTypeKind=""Int32""/>
<Type Name=""bool"" PrimitiveTypeKind=""Boolean""/>
<Type Name=""datetime"" PrimitiveTypeKind=""DateTime""><FacetDescriptions><Precision DefaultValue=""6"" Constant=""true""/></FacetDescriptions></Type>
<Type Name=""varchar"" PrimitiveTypeKind=""String""><FacetDescriptions><MaxLength Minimum=""1"" Maximum=""4000"" DefaultValue=""4000"" Constant=""false""/><Unicode DefaultValue=""true"" Constant=""true""/><FixedLength DefaultValue=""false"" Constant=""true""/></FacetDescriptions></Type>
<Type Name=""longtext"" PrimitiveTypeKind=""String""><FacetDescriptions><MaxLength DefaultValue=""2147483647"" Constant=""true""/><Unicode DefaultValue=""true"" Constant=""true""/><FixedLength DefaultValue=""false"" Constant=""true""/></FacetDescriptions></Type>
<Type Name=""longblob"" PrimitiveTypeKind=""Binary""><FacetDescriptions><MaxLength DefaultValue=""2147483647"" Constant=""true""/><FixedLength DefaultValue=""false"" Constant=""true""/></FacetDescriptions></Type>
</Types><Functions/></ProviderManifest>";

        static readonly Dictionary<PrimitiveTypeKind, string> StoreNames = new Dictionary<PrimitiveTypeKind, string>
        {
            { PrimitiveTypeKind.Int32, "int" }, { PrimitiveTypeKind.Boolean, "bool" }, { PrimitiveTypeKind.DateTime, "datetime" }, { PrimitiveTypeKind.Binary, "longblob" }
        };

        public MariaDbProviderManifest() : base(XmlReader.Create(new StringReader(Xml)))
        {
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            Facet maxLength;
            if (kind == PrimitiveTypeKind.String)
                return edmType.Facets.TryGetValue("MaxLength", false, out maxLength) && !maxLength.IsUnbounded && maxLength.Value != null && (int)maxLength.Value <= 4000
                    ? TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["varchar"], true, false, (int)maxLength.Value)
                    : TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["longtext"], true, false);
            if (kind == PrimitiveTypeKind.Binary)
                return TypeUsage.CreateBinaryTypeUsage(StoreTypeNameToStorePrimitiveType["longblob"], false);
            // Only Int32, Boolean, DateTime, String and Binary get store types here; any other
            // kind, such as Int64, Decimal or Guid, throws KeyNotFoundException instead of being
            // mapped to a store type.
            return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType[StoreNames[kind]]);
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var edmType = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            if (edmType.PrimitiveTypeKind == PrimitiveTypeKind.String)
                return storeType.EdmType.Name == "varchar"
                    ? TypeUsage.CreateStringTypeUsage(edmType, true, false, (int)storeType.Facets["MaxLength"].Value)
                    : TypeUsage.CreateStringTypeUsage(edmType, true, false);
            if (edmType.PrimitiveTypeKind == PrimitiveTypeKind.Binary)
                return TypeUsage.CreateBinaryTypeUsage(edmType, false);
            return TypeUsage.CreateDefaultTypeUsage(edmType);
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            return null;
        }
    }
}
