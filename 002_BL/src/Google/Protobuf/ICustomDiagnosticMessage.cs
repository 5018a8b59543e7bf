namespace Google.Protobuf
{
    /// <summary>
    /// Extension interface for <see cref="IMessage"/> which messages can optionally
    /// implement in order to override the content of the <see cref="IMessage.ToString"/>
    /// representation.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The output of <c>IMessage.ToString()</c> is equivalent to <c>MessageFormatter.ToDiagnosticString(msg, false)</c>.
    /// Calculating the diagnostic string is an expensive process and is only done to support cases like logging and
    /// assertion failure messages, where the user would normally need to explicitly call <c>ToString()</c> anyway.
    /// It's unusual for this method to be called implicitly; you need to explicit call <c>ToString()</c> in C# or
    /// <c>Object.toString()</c> in Java.
    /// </para>
    /// <para>
    /// Implementing this interface allows you to provide a custom diagnostic string,
    /// without the performance hit of implementing the output format logic in <c>IMessage.ToString()</c>.
    /// This is also a useful way to provide a string representation for a message that would otherwise
    /// be empty due to it being implemented in C++.
    /// </para>
    /// </remarks>
    public interface ICustomDiagnosticMessage : IMessage
    {
        /// <summary>
        /// Returns a diagnostic string representing the state of this message, for use in logging and
        /// assertion failure messages.
        /// </summary>
        /// <returns>
        /// The result of calling <see cref="MessageFormatter.ToDiagnosticString(IMessage, bool)"/> on this message,
        /// or an alternative message diagnostic string.
        /// </returns>
        string ToDiagnosticString();
    }
}
