// Stand-in for MicroPlumberd (not served here): the attributes that the chat module puts on its types.
namespace MicroPlumberd;

[AttributeUsage(AttributeTargets.Class)]
public sealed class EventHandlerAttribute : Attribute;

[AttributeUsage(AttributeTargets.Class)]
public sealed class CommandHandlerAttribute : Attribute;

[AttributeUsage(AttributeTargets.Class)]
public sealed class AggregateAttribute : Attribute;

/// <summary>The category of the streams a type writes to: <c>&lt;Name&gt;-&lt;id&gt;</c>.</summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class OutputStreamAttribute(string name) : Attribute
{
    public string Name { get; } = name;
}

[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public sealed class AcceptedTypeAttribute(Type type) : Attribute
{
    public Type Type { get; } = type;
}
