/*
 * Uses reflection to build an ordered list of export column descriptions from the properties of an
 * object marked with XlsFormatAttribute. Construct selects those properties and sorts the results
 * by Order. ConstructInstruction copies each attribute's header, format and order along with the
 * property name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorroRex.Entities.Attributes;

namespace TorroRex.Services.Exporting.Models
{
    public class ExportInstruction
    {
        public string Header { get; private set; }
        public string Property { get; private set; }
        public string Format { get; private set; }
        public int Order { get; private set; }

        /// <summary>
        /// Reads the runtime type of item, not T, so item must be non-null. OrderBy is stable, so
        /// properties with equal Order keep the order reflection returned them in.
        /// </summary>
        public static IEnumerable<ExportInstruction> Construct<T>(T item)
        {
            var instructions = new List<ExportInstruction>();

            foreach (var propertyInfo in item.GetType().GetProperties().Where(prop => Attribute.IsDefined(prop, typeof(XlsFormatAttribute))))
            {
                // Reads the attribute declared on the property itself, without inheritance, to
                // take its header, format and order.
                var attribute = (XlsFormatAttribute)propertyInfo.GetCustomAttributes(typeof(XlsFormatAttribute), false).SingleOrDefault();
                instructions.Add(ConstructInstruction(propertyInfo, attribute));
            }

            return instructions.OrderBy(r => r.Order);
        }

        private static ExportInstruction ConstructInstruction(PropertyInfo propertyInfo, XlsFormatAttribute attribute)
        {
            return new ExportInstruction
            {
                Header = attribute.Header,
                Property = propertyInfo.Name,
                Format = attribute.Format,
                Order = attribute.Order
            };
        }
    }
}
