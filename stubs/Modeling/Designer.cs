// Plain stand-ins for the modeling designer host (Visual Studio with its DSL SDK, served by no
// registry): the command, diagram and extension types that this project names, and the
// designer's status bar (printed to the console) and settings store (kept in a file).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.VisualStudio.Modeling;
using Microsoft.VisualStudio.Modeling.Diagrams;

namespace Microsoft.VisualStudio.Modeling.ExtensionEnablement
{
    public interface IMenuCommand
    {
        bool Visible { get; set; }

        bool Enabled { get; set; }
    }

    public interface ICommandExtension
    {
        string Text { get; }

        void QueryStatus(IMenuCommand command);

        void Execute(IMenuCommand command);
    }
}

namespace Microsoft.VisualStudio.Modeling.Diagrams.ExtensionEnablement
{
    /// <summary>What the designer has selected.</summary>
    public interface IVsSelectionContext
    {
        Store CurrentStore { get; }

        DiagramClientView DiagramClientView { get; }

        bool IsDiagramSelected();
    }
}

namespace Microsoft.VisualStudio.Modeling.Diagrams.GraphObject
{
    public enum VGRoutingStyle { VGRouteStraight, VGRouteRightAngle }

    public enum PlacementValueStyle { VGPlaceSN, VGPlaceRadial }
}

namespace Microsoft.VisualStudio.Modeling.Diagrams
{
    using Microsoft.VisualStudio.Modeling.Diagrams.GraphObject;

    public class DiagramClientView
    {
        public DiagramClientView(Diagram diagram)
        {
            Diagram = diagram;
        }

        public Diagram Diagram { get; private set; }
    }

    /// <summary>A diagram draws nothing here; laying it out only tells the console.</summary>
    public class Diagram
    {
        public IList NestedChildShapes { get; } = new ArrayList();

        /// <summary>
        /// The stub neither moves nor routes any shapes. It only writes the shape count and styles
        /// to the console, and it ignores the route flag. The real diagram lays the shapes out.
        /// </summary>
        public void AutoLayoutShapeElements(ICollection shapeElementCollection, VGRoutingStyle routingStyle, PlacementValueStyle placementStyle, bool route)
        {
            Console.WriteLine("Diagram laid out: " + shapeElementCollection.Count + " shapes, " + routingStyle + ", " + placementStyle);
        }
    }
}

namespace Microsoft.Practices.Modeling.ExtensionProvider.Extension
{
    public interface IExtensionProvider
    {
        object CreateObjectExtender(object extensibleObject);
    }

    public interface IExtensibleObject
    {
        IExtensionProvider ExtensionProvider { get; }
    }
}

namespace Microsoft.Practices.Modeling.ExtensionProvider.Helpers
{
    using Microsoft.Practices.Modeling.ExtensionProvider.Extension;

    public class ExtensionProviderHelper
    {
        public ExtensionProviderHelper(object extensibleObject)
        {
        }

        public object CreateObjectExtender(IExtensionProvider extensionProvider, object extensibleObject)
        {
            return extensionProvider.CreateObjectExtender(extensibleObject);
        }
    }
}

namespace Microsoft.VisualStudio.Shell.Interop
{
    /// <summary>The service type under which the store hands out the status bar.</summary>
    public class SVsStatusbar
    {
    }

    public interface IVsStatusbar
    {
        int SetText(string text);

        int Clear();
    }

    /// <summary>The designer's status bar, printed to the console.</summary>
    public class ConsoleStatusbar : IVsStatusbar
    {
        public int SetText(string text)
        {
            Console.WriteLine("Status: " + text);
            return 0;
        }

        public int Clear()
        {
            Console.WriteLine("Status cleared");
            return 0;
        }
    }
}

namespace Microsoft.VisualStudio.Settings
{
    /// <summary>The designer's settings store, kept in an XML file; handed out under its own type.</summary>
    public class WritableSettingsStore
    {
        private readonly string fileName;

        public WritableSettingsStore(string fileName)
        {
            this.fileName = fileName;
        }

        public bool PropertyExists(string collectionPath, string propertyName)
        {
            return Find(Load(), collectionPath, propertyName) != null;
        }

        public string GetString(string collectionPath, string propertyName)
        {
            return (string)Find(Load(), collectionPath, propertyName).Attribute("value");
        }

        public void SetString(string collectionPath, string propertyName, string value)
        {
            XElement root = Load();
            XElement property = Find(root, collectionPath, propertyName);
            if (property == null)
            {
                property = new XElement("property", new XAttribute("collection", collectionPath), new XAttribute("name", propertyName));
                root.Add(property);
            }
            property.SetAttributeValue("value", value);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            root.Save(fileName);
        }

        private XElement Load()
        {
            return File.Exists(fileName) ? XElement.Load(fileName) : new XElement("settings");
        }

        private static XElement Find(XElement root, string collectionPath, string propertyName)
        {
            return root.Elements("property").FirstOrDefault(p => (string)p.Attribute("collection") == collectionPath && (string)p.Attribute("name") == propertyName);
        }
    }
}
