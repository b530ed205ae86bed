namespace Garvifen.Dispatcher.Domain.Features
{
    /// <summary>
    /// The outcome of a domain command: whether it succeeded, its value and, on failure, why.
    /// </summary>
    public class DomainCommandResult<T>
    {
        public DomainCommandResult(bool isSuccess, T value, string message)
        {
            IsSuccess = isSuccess;
            Value = value;
            Message = message;
        }

        public bool IsSuccess { get; }
        public T Value { get; }
        public string Message { get; }
    }
}
