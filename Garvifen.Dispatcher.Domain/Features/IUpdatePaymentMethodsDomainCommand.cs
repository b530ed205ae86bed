namespace Garvifen.Dispatcher.Domain.Features
{
    /// <summary>
    /// Updates the payment methods of the POS terminal with the given serial.
    /// </summary>
    public interface IUpdatePaymentMethodsDomainCommand
    {
        DomainCommandResult<int> Execute(string newPosSerial);
    }
}
