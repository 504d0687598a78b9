/*
 * Renders any logged object as text for log4net. RenderObject writes a fixed notice when the
 * object is null, and otherwise writes the string built by DisplayObjectProperties. That method
 * reflects over the object's runtime type and reads every public property that is readable and not
 * indexed. It writes one "Name: value" line for each such property.
 */
using System;
using System.IO;
using System.Text;
using log4net.ObjectRenderer;

namespace LORDEREL.ECommerce.Infrastructure.Utility.Logging
{
    public class ReflectionObjectRenderer : IObjectRenderer
    {
        #region IObjectRenderer Members

        public void RenderObject(log4net.ObjectRenderer.RendererMap rendererMap, object obj, TextWriter writer)
        {
            if (obj != null)
            {
                writer.Write(DisplayObjectProperties(obj));
            }
            else
            {
                writer.Write("Object is null.");
            }
        }

        #endregion

        /// <summary>
        /// Values are formatted with ToString, and a null value prints as "Name: null". Indexer
        /// properties are skipped; an exception from a getter escapes to the caller.
        /// </summary>
        public static string DisplayObjectProperties(object o)
        {
            StringBuilder sb = new StringBuilder();
            // GetType returns the runtime type, so properties declared on a derived class appear
            // even when the caller holds a base-class reference.
            Type type = o.GetType();
            foreach (System.Reflection.PropertyInfo property in type.GetProperties())
            {
                // Write-only properties cannot be read. Indexed properties need index arguments,
                // and GetValue is called with null, so both kinds are skipped.
                if (property.CanRead && property.GetIndexParameters().Length == 0)
                {
                    object value = property.GetValue(o, null);
                    if (value != null)
                    {
                        // For an object with X = 3 and Y = 4, this produces the lines "X: 3" and
                        // "Y: 4", each ending in Environment.NewLine; the order follows
                        // GetProperties.
                        sb.AppendFormat("{0}: {1}", property.Name, value).AppendLine();
                    }
                    else
                    {
                        sb.AppendFormat("{0}: null", property.Name).AppendLine();
                    }
                }
            }

            return sb.ToString();
        }
    }
}
