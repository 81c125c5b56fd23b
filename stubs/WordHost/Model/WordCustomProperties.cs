// Stand-in for a Word document's custom document properties, served as the DocumentProperties and DocumentProperty interfaces Talmevio.Seltetec.Document.OfficeInteroperability declares.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Talmevio.Seltetec.Document.OfficeInteroperability;

namespace WordHost.Model
{
    /// <summary>
    /// Talmevio.Seltetec.Document.OfficeInteroperability declares DocumentProperties and DocumentProperty as embedded interop types, which
    /// no other assembly can name at compile time. The collection and each property are therefore
    /// handed out as proxies of Talmevio.Seltetec.Document.OfficeInteroperability's interfaces that forward every call to these classes.
    /// </summary>
    public class WordCustomProperties
    {
        private static readonly Type propertiesInterface = typeof(OfficeDocumentUtility).Assembly.GetType("Microsoft.Office.Core.DocumentProperties", true);
        private static readonly Type propertyInterface = typeof(OfficeDocumentUtility).Assembly.GetType("Microsoft.Office.Core.DocumentProperty", true);
        private readonly List<WordCustomProperty> properties = new List<WordCustomProperty>();

        internal WordCustomProperties(IEnumerable<KeyValuePair<string, object>> stored)
        {
            foreach (KeyValuePair<string, object> property in stored)
            {
                properties.Add(new WordCustomProperty(this, property.Key, property.Value));
            }

            ComObject = new ForwardingProxy(propertiesInterface, this).GetTransparentProxy();
        }

        internal object ComObject { get; }

        public object Add(string Name, bool LinkToContent, object Type, object Value, object LinkSource)
        {
            lock (properties)
            {
                if (properties.Any(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new System.Runtime.InteropServices.COMException($"A property named {Name} already exists.");
                }

                var property = new WordCustomProperty(this, Name, Value ?? string.Empty);
                properties.Add(property);
                return property.ComObject;
            }
        }

        /// <summary>
        /// Enumerates a copy, so a property may be deleted while the collection is enumerated.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            lock (properties) return properties.Select(p => p.ComObject).ToList().GetEnumerator();
        }

        internal void Remove(WordCustomProperty property)
        {
            lock (properties) properties.Remove(property);
        }

        internal List<KeyValuePair<string, object>> Snapshot()
        {
            lock (properties) return properties.Select(p => new KeyValuePair<string, object>(p.Name, p.Value)).ToList();
        }

        public class WordCustomProperty
        {
            private readonly WordCustomProperties owner;

            internal WordCustomProperty(WordCustomProperties owner, string name, object value)
            {
                this.owner = owner;
                Name = name;
                Value = value;
                ComObject = new ForwardingProxy(propertyInterface, this).GetTransparentProxy();
            }

            internal object ComObject { get; }

            public string Name { get; set; }

            public object Value { get; set; }

            public void Delete()
            {
                owner.Remove(this);
            }
        }

        /// <summary>
        /// Calls the target's public method of the same name; omitted optional arguments arrive as
        /// Type.Missing and are passed on as null.
        /// </summary>
        private class ForwardingProxy : RealProxy
        {
            private readonly object target;

            public ForwardingProxy(Type interfaceType, object target) : base(interfaceType)
            {
                this.target = target;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                object[] arguments = call.Args.Select(a => a is Missing ? null : a).ToArray();
                try
                {
                    object result = target.GetType().GetMethod(call.MethodName, (Type[])call.MethodSignature).Invoke(target, arguments);
                    return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException ex)
                {
                    return new ReturnMessage(ex.InnerException, call);
                }
            }
        }
    }
}
