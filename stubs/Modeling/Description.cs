// Stand-in for the type generator of the service factory (Microsoft.Practices.ServiceFactory.Description,
// served by no registry): generates the CLR types of a WSDL importer's schemas with the data
// contract importer or the XmlSerializer's schema importer.
using System.CodeDom;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Microsoft.Practices.ServiceFactory.Description
{
    public class XmlSchemaTypeGenerator
    {
        private readonly bool useXmlSerializer;

        public XmlSchemaTypeGenerator(bool useXmlSerializer)
        {
            this.useXmlSerializer = useXmlSerializer;
        }

        /// <summary>
        /// The generated types. The data contract importer throws InvalidDataContractException for a
        /// schema that the data contract serializer cannot take.
        /// </summary>
        public CodeTypeDeclarationCollection GenerateTypes(WsdlImporter importer)
        {
            CodeNamespace codeNamespace = new CodeNamespace();
            CodeCompileUnit unit = new CodeCompileUnit();
            unit.Namespaces.Add(codeNamespace);
            if (!useXmlSerializer)
            {
                new XsdDataContractImporter(unit).Import(importer.XmlSchemas);
            }
            else
            {
                XmlSchemas schemas = new XmlSchemas();
                foreach (XmlSchema schema in importer.XmlSchemas.Schemas()) schemas.Add(schema);
                schemas.Compile(null, true);
                XmlSchemaImporter schemaImporter = new XmlSchemaImporter(schemas);
                XmlCodeExporter exporter = new XmlCodeExporter(codeNamespace, unit);
                foreach (XmlSchema schema in schemas)
                {
                    foreach (XmlSchemaElement element in schema.Elements.Values)
                    {
                        exporter.ExportTypeMapping(schemaImporter.ImportTypeMapping(element.QualifiedName));
                    }
                }
            }
            CodeTypeDeclarationCollection types = new CodeTypeDeclarationCollection();
            foreach (CodeNamespace generated in unit.Namespaces) types.AddRange(generated.Types);
            return types;
        }
    }
}
