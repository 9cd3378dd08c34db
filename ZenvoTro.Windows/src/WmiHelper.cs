/*
 * Reads Windows Management Instrumentation data: TryGetWmiField takes one property from the first
 * instance of a class that has a value, and QueryWmi runs a WQL query and converts each result.
 * The Try variants turn any exception into false with a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace ZenvoTro.Windows
{
    public static class WmiHelper
    {
        /// <summary>
        /// Returns the trimmed string form of the first non-null value of property among the
        /// class's instances; false when none has one or when anything throws.
        /// </summary>
        public static bool TryGetWmiField(string wmiClass, string property, out WMIFieldInstance result)
        {
            try
            {
                using var wmiObject = new ManagementClass(wmiClass);
                using var instances = wmiObject.GetInstances();
                foreach (var o in instances.Cast<ManagementObject>())
                {
                    // Each instance is disposed as the loop moves on, including the one whose
                    // value is returned, since the value is copied to a string first.
                    using var instance = o;
                    var fieldValue = instance.Properties[property].Value;
                    if (fieldValue != null)
                    {
                        result = new WMIFieldInstance
                        {
                            WmiClass = wmiClass,
                            Property = property,
                            Value = Convert.ToString(fieldValue).Trim()
                        };
                        return true;
                    }
                }
            }
            catch
            {
                result = null;
                return false;
            }
            result = null;
            return false;
        }

        public static WMIFieldInstance GetWmiFieldOrDefault(string wmiClass, string property)
        {
            return TryGetWmiField(wmiClass, property, out var field) ? field : null;
        }

        /// <summary>
        /// Runs the query and converts each result while it is still alive; the converter must copy
        /// what it needs, because each object is disposed right after.
        /// </summary>
        public static IReadOnlyCollection<TResult> QueryWmi<TResult>(string query, Func<ManagementBaseObject, TResult> resultConverter)
        {
            if (query == null) throw new ArgumentNullException(nameof(query));
            if (resultConverter == null) throw new ArgumentNullException(nameof(resultConverter));

            using (var wmiSearcher = new ManagementObjectSearcher(query))
            {
                using var results = wmiSearcher.Get();
                var list = new List<TResult>();
                foreach (var o in results)
                {
                    using var instance = o;
                    list.Add(resultConverter(instance));
                }
                // The list is filled completely before it is returned, so errors surface here and
                // not during enumeration.
                return list;
            }
        }

        /// <summary>
        /// Same as QueryWmi, but a null argument or any query failure gives false with a null
        /// result.
        /// </summary>
        public static bool TryQueryWmi<TResult>(string query, Func<ManagementBaseObject, TResult> resultConverter, out IReadOnlyCollection<TResult> result)
        {
            try
            {
                result = QueryWmi(query, resultConverter);
                return true;
            }
            catch
            {
                result = null;
                return false;
            }
        }
    }

    /// <summary>
    /// Carries the class, property and trimmed string value found by TryGetWmiField.
    /// </summary>
    public class WMIFieldInstance
    {
        public string WmiClass { get; set; }
        public string Property { get; set; }
        public string Value { get; set; }
    }
}
