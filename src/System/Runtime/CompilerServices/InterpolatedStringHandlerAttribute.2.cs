namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Marks a type as a string interpolation handler. The compiler looks for it on the handler's type
    /// and calls the type's appending methods.
    ///
    /// .NET Framework predates the runtime's own attribute, so it has to be supplied here.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class InterpolatedStringHandlerAttribute : Attribute
    {
    }
}
