namespace Garvifen.Dispatcher.Infrastructure.Providers
{
    /// <summary>
    /// Интерфейс провайдера информации о версиях софта
    /// </summary>
    public interface ISoftVersionProvider : Interfaces.IInitializable
    {
        /// <summary>
        /// Получить последнюю версию Watchdog
        /// </summary>
        /// <returns>
        /// Номер версии Watchdog или null если последняя версия неизвестна
        /// </returns>
        string GetWatchdogVersion();

        /// <summary>
        /// Получить строку для страницы SoftInfoPage
        /// </summary>
        string GetWatchdogVersionToShow(out bool isActual);
    }
}
