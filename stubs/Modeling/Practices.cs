// Stand-in for the modeling libraries under Microsoft.Practices.Modeling.* (served by no
// registry): only the members this project calls.
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.Modeling;

namespace Microsoft.Practices.Modeling.Common
{
    public static class Guard
    {
        public static void ArgumentNotNull(object argumentValue, string argumentName)
        {
            if (argumentValue == null) throw new ArgumentNullException(argumentName);
        }
    }

    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }

    public static class Utility
    {
        /// <summary>Joins the words of a name, each starting with a capital: "get_order" gives "GetOrder".</summary>
        public static string ToPascalCase(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;
            StringBuilder result = new StringBuilder();
            foreach (string word in name.Split(new[] { '_', '-', ' ', '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                result.Append(char.ToUpperInvariant(word[0])).Append(word.Substring(1));
            }
            return result.ToString();
        }
    }
}

namespace Microsoft.Practices.Modeling.Common.Logging
{
    /// <summary>Writes the designer's log entries to the console's error stream.</summary>
    public static class Logger
    {
        public static void Write(string message, TraceEventType eventType)
        {
            Console.Error.WriteLine(eventType + ": " + message);
        }

        public static void Write(Exception exception)
        {
            Write(exception.ToString(), TraceEventType.Error);
        }

        public static void Clear()
        {
        }
    }
}

namespace Microsoft.Practices.Modeling.Dsl.Integration.Helpers
{
    public static class DomainModelHelper
    {
        /// <summary>The first element of type T in the store, or null.</summary>
        public static T GetElement<T>(Store store) where T : ModelElement
        {
            return store.ElementDirectory.FindElements<T>().FirstOrDefault();
        }
    }

    public static class StoreUtility
    {
        public static T GetElement<T>(Store store) where T : ModelElement
        {
            return DomainModelHelper.GetElement<T>(store);
        }
    }
}

namespace Microsoft.Practices.Modeling.CodeGeneration
{
    /// <summary>Names an element of an XML schema by the schema's source and the element's name.</summary>
    public class XmlSchemaElementMoniker
    {
        private readonly string source;
        private readonly string element;

        public XmlSchemaElementMoniker(string source, string element)
        {
            this.source = source;
            this.element = element;
        }

        public override string ToString()
        {
            return source + "#" + element;
        }
    }
}
