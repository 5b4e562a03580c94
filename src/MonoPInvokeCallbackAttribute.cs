using System;

/// <summary>
/// When using IL2CPP with native plugin interface, you cannot
/// callback into a managed function that has not been
/// registered ahead of time so you must mark your callback
/// functions with this attribute, to let the IL2CPP runtime
/// know it needs to generate the code to come in that way.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    /// <summary>
    /// The type argument is accepted but not stored; the attribute's presence is what matters.
    /// </summary>
    public MonoPInvokeCallbackAttribute(Type type)
    {
    }
}
