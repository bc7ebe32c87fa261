namespace POS.Shared.Exceptions;

/// <summary>
/// A request that breaks a business rule; the message is shown to the user as it is.
/// </summary>
public class BusinessRuleException : Exception
{
    public string Title { get; }

    public BusinessRuleException(string message) : this(message, "Action not allowed")
    {
    }

    public BusinessRuleException(string message, string title) : base(message)
    {
        Title = title;
    }
}
