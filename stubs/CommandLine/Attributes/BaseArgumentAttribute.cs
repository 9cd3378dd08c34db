// Stand-in for the CommandLine package (attribute-based command line parser): the base of the argument attributes.
using System;

namespace CommandLine.Attributes
{
    /// <summary>
    /// Marks a property as a command line argument.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class BaseArgumentAttribute : Attribute
    {
        protected BaseArgumentAttribute(string name, string description, bool isCollection)
        {
            Name = name;
            Description = description;
            IsCollection = isCollection;
        }

        /// <summary>
        /// Name of the argument on the command line (without the leading '-').
        /// </summary>
        public string Name { get; }

        public string Description { get; }

        /// <summary>
        /// Whether the argument takes several values; the parser reads single values only.
        /// </summary>
        public bool IsCollection { get; }
    }
}
