/*
 * Turns a SOAP reply into a plain object graph by reflection. ConvertSoapToRest picks the message
 * element and passes it to ReadValue, which calls itself down the tree. Simple types go to Parse
 * and end the recursion. ItemType decides whether a property is a collection that gathers every
 * matching child, or a single value that takes the first one. Properties with no matching element
 * keep whatever the constructor gave them, and elements that match no property are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace TorroRex.Common.Helpers
{
    public static class SoapExtensions
    {
        // Reads the first element of the SOAP body into P: each property from the child elements of its name
        // (namespace prefixes ignored), arrays and lists from the repeated elements of that name.
        public static P ConvertSoapToRest<T, P>(this XmlDocument xmlDoc) where T : class
        {
            XmlElement body = xmlDoc.DocumentElement?.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "Body");
            // With no Body element, the root's first child element is read instead, so a payload
            // without an envelope still maps.
            XmlElement message = (body ?? xmlDoc.DocumentElement)?.ChildNodes.OfType<XmlElement>().FirstOrDefault();
            if (message == null)
            {
                // An empty document or body gives default(P): null for a class, or zeros for a
                // struct.
                return default;
            }
            return (P)ReadValue(message, typeof(P));
        }

        private static object ReadValue(XmlElement element, Type type)
        {
            // int? is judged by int, so it counts as simple. Parse still receives the nullable
            // type, so it can turn empty text into null.
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (IsSimple(underlying))
            {
                return Parse(element.InnerText.Trim(), type);
            }
            // A complex type needs a public parameterless constructor; otherwise
            // Activator.CreateInstance throws.
            object result = Activator.CreateInstance(type);
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                // Matching is case-sensitive on the local name: <ns:Amount> fills Amount, but
                // <amount> does not.
                List<XmlElement> children = element.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == property.Name).ToList();
                Type itemType = ItemType(property.PropertyType);
                if (itemType != null)
                {
                    // With no matching elements, a collection property keeps its initial value
                    // (null unless the type sets one) rather than becoming an empty list.
                    if (children.Count == 0)
                    {
                        continue;
                    }
                    // A List<itemType> also fits List<>, IList<> and IEnumerable<> properties
                    // directly.
                    IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                    foreach (XmlElement child in children)
                    {
                        items.Add(ReadValue(child, itemType));
                    }
                    // An array property cannot take the list, so the items are copied into a new
                    // array of exactly that count.
                    if (property.PropertyType.IsArray)
                    {
                        Array array = Array.CreateInstance(itemType, items.Count);
                        items.CopyTo(array, 0);
                        property.SetValue(result, array);
                    }
                    else
                    {
                        property.SetValue(result, items);
                    }
                }
                else if (children.Count > 0)
                {
                    // A single-valued property takes only the first of several same-named
                    // elements; the rest are dropped.
                    property.SetValue(result, ReadValue(children[0], property.PropertyType));
                }
            }
            return result;
        }

        private static Type ItemType(Type type)
        {
            // Strings are always read as one value, never as a collection.
            if (type == typeof(string))
            {
                return null;
            }
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(List<>) || type.GetGenericTypeDefinition() == typeof(IEnumerable<>) || type.GetGenericTypeDefinition() == typeof(IList<>)))
            {
                return type.GetGenericArguments()[0];
            }
            // Other collections, such as ICollection<> or HashSet<>, fall through to the
            // complex-object path.
            return null;
        }

        private static bool IsSimple(Type type)
        {
            // object counts as simple, so an object-typed property receives the element's trimmed
            // text.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(object);
        }

        private static object Parse(string text, Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                // An empty element gives null for a nullable target; any other text is parsed as
                // the underlying type.
                return string.IsNullOrEmpty(text) ? null : Parse(text, underlying);
            }
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }
            if (string.IsNullOrEmpty(text))
            {
                // Empty text for a non-nullable value type gives its default, for example 0 for
                // int or false for bool, instead of a parse error.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsEnum)
            {
                // Enum names match case-insensitively, and numeric text parses to the value with
                // that number.
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(bool))
            {
                // Only "1" or "true" (in any case) gives true; "0", "yes" and anything else give
                // false.
                return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
            if (type == typeof(DateTime))
            {
                // The compact yyyyMMddHHmmss form is tried first; anything else goes to
                // DateTime.Parse, which throws on unreadable text.
                return DateTime.TryParseExact(text, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime huaweiDate)
                    ? huaweiDate
                    : DateTime.Parse(text, CultureInfo.InvariantCulture);
            }
            // Other primitives and decimal go through Convert.ChangeType with the invariant
            // culture, so "12.5" reads the same on any server; bad text throws.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
