namespace EvraNix.Tags;

/// <summary>
/// A tag: the kind of thing referenced and its id. Equal by value.
/// </summary>
public record ExternalReference(string Kind, string Id);
