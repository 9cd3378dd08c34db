// Stand-in for the CommandLine package (attribute-based command line parser): a required positional argument.
namespace CommandLine.Attributes
{
    /// <summary>
    /// A positional argument that must be given, at <see cref="Position"/> among the positional arguments.
    /// </summary>
    public sealed class RequiredArgumentAttribute : BaseArgumentAttribute
    {
        public RequiredArgumentAttribute(int position, string name, string description, bool isCollection = false)
            : base(name, description, isCollection)
        {
            Position = position;
        }

        public int Position { get; }
    }
}
