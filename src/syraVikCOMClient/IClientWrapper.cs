using System;
using System.Runtime.InteropServices;
using syraVik.DataStream;

namespace syraVikCOMClient
{
    /// <summary>
    /// Описывает методы, с помощью которых клиент запрашивает данные
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClientWrapper
    {
        /// <summary>
        /// Устанавливает подключение к мосту
        /// </summary>
        /// <param name="callbackObject"></param>
        /// <param name="host"></param>
        /// <param name="port"></param>
        /// <param name="logEnabled"></param>
        void Connect(ICallbackService callbackObject, string host, int port, bool logEnabled);

        /// <summary>
        /// Закрывает соединение с мостом
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Выполняет аутентификацию в системе
        /// </summary>
        /// <param name="authenticationKey">Лицензионные данные пользователя</param>
        void Authenticate(string authenticationKey);

        /// <summary>
        /// Подписывает на получение котировок
        /// </summary>
        /// <param name="exchange">Биржа</param>
        /// <param name="instrumentIdentifier">Инструмент</param>
        void SubscribeRealtime(string exchange, string instrumentIdentifier);

        /// <summary>
        /// Отменяет подписку на получение котировок
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="instrumentIdentifier"></param>
        void UnSubscribeRealtime(string exchange, string instrumentIdentifier);

        /// <summary>
        /// Подписывает на получение греков
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="token"></param>
        void SubscribeRealtimeGreeks(string exchange, string token);

        /// <summary>
        /// Отменяет подписку на получение греков
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="token"></param>
        void UnSubscribeRealtimeGreeks(string exchange, string token);

        /// <summary>
        /// Подписывает на получение свечек
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="instrumentIdentifier"></param>
        /// <param name="periodicity"></param>
        void SubscribeSnapshot(string exchange, string instrumentIdentifier, int periodicity);
        /// <summary>
        /// The overload with a period gives a second size argument next to periodicity.
        /// </summary>
        void SubscribeSnapshot(string exchange, string instrumentIdentifier, int periodicity, int period);
        void UnSubscribeSnapshot(string exchange, string instrumentIdentifier, int periodicity);
        void UnSubscribeSnapshot(string exchange, string instrumentIdentifier, int periodicity, int period);

        /// <summary>
        /// Подписывает на получение чейна
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="product"></param>
        /// <param name="expiry"></param>
        /// <param name="optionType"></param>
        /// <param name="strikePrice"></param>
        /// <param name="depth"></param>
        void SubscribeRealtimeOptionChain(string exchange, string product, string expiry, string optionType, double strikePrice, int depth);

        /// <summary>
        /// Отменяет подписку на получение чейна
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="product"></param>
        /// <param name="expiry"></param>
        /// <param name="optionType"></param>
        /// <param name="strikePrice"></param>
        /// <param name="depth"></param>
        void UnSubscribeRealtimeOptionChain(string exchange, string product, string expiry, string optionType, double strikePrice, int depth);

        /// <summary>
        /// Подписывает на получение греков для чейна
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="product"></param>
        /// <param name="expiry"></param>
        /// <param name="optionType"></param>
        /// <param name="strikePrice"></param>
        /// <param name="depth"></param>
        void SubscribeRealtimeOptionChainGreeks(string exchange, string product, string expiry, string optionType, double strikePrice, int depth);

        /// <summary>
        /// Отменяет подписку на получение греков для чейна
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="product"></param>
        /// <param name="expiry"></param>
        /// <param name="optionType"></param>
        /// <param name="strikePrice"></param>
        /// <param name="depth"></param>
        void UnSubscribeRealtimeOptionChainGreeks(string exchange, string product, string expiry, string optionType, double strikePrice, int depth);

        /// <summary>
        /// Подписывает на получение котировок
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="count"></param>
        void SubscribeRealtimeGainersLosers(string exchange, int count);

        /// <summary>
        /// Отменяет подписку на получение котировок
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="count"></param>
        void UnSubscribeRealtimeGainersLosers(string exchange, int count);

        /// <summary>
        /// Запрашивает GainersLosers
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="count"></param>
        void GetLastGainersLosers(string exchange, int count);

        /// <summary>
        /// Запрашивает историю тиков
        /// exchange - Биржа (_not null_)
        /// instrumentIdentifier - Инструмент (_not null_)
        /// </summary>
        void GetHistory(int periodicity, string exchange, string instrumentIdentifier);
        /// <summary>
        /// The requestId is returned as the userState in the history callbacks so a reply can be
        /// matched to its request.
        /// </summary>
        void GetHistory(int periodicity, string exchange, string instrumentIdentifier, string requestId);
        /// <summary>
        ///  period - больше 0
        /// </summary>
        void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period);
        void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, string requestId);
        void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, int max);
        void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, int max, string requestId);
        /// <summary>
        /// From and to are passed as integers, not DateTime values.
        /// </summary>
        void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, int dateTimeFrom, int dateTimeTo);
        void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, int dateTimeFrom, int dateTimeTo, string requestId);
        /// <summary>
        /// isShortIdentifier says the instrument is given in its short form.
        /// </summary>
        void GetHistory(int periodicity, string exchange, string instrumentIdentifier, bool isShortIdentifier);
        void GetHistory(int periodicity, string exchange, string instrumentIdentifier, string requestId, bool isShortIdentifier);
        void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, bool isShortIdentifier);
        void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, string requestId, bool isShortIdentifier);
        void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, int max, bool isShortIdentifier);
        void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, int max, string requestId, bool isShortIdentifier);
        void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, int dateTimeFrom, int dateTimeTo, bool isShortIdentifier);
        void GetHistory(int periodicity, string exchange, string instrumentIdentifier, int period, int dateTimeFrom, int dateTimeTo, string requestId, bool isShortIdentifier);


        /// <summary>
        /// Запрашивает список бирж
        /// </summary>
        void GetExchanges();

        /// <summary>
        /// Запрашивает список типов инструментов
        /// </summary>
        /// <param name="exchange"></param>
        void GetInstrumentTypes(string exchange);

        /// <summary>
        /// Запрашивает список продуктов
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="instrumentType"></param>
        void GetProducts(string exchange, string instrumentType);
        /// <summary>
        /// Overloads with fewer arguments leave out the filters further to the right.
        /// </summary>
        void GetProducts(string exchange);

        /// <summary>
        /// Запрашивает список дат экспирации
        /// </summary>
        void GetExpiryDates(string exchange, string instrumentType, string product);
        void GetExpiryDates(string exchange, string instrumentType);
        void GetExpiryDates(string exchange);

        /// <summary>
        /// Запрашивает список страйк-цен
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="instrumentType"></param>
        /// <param name="product"></param>
        /// <param name="expiry"></param>
        /// <param name="optionType"></param>
        void GetStrikePrices(string exchange, string instrumentType, string product, string expiry, string optionType);
        void GetStrikePrices(string exchange, string instrumentType, string product, string expiry);
        void GetStrikePrices(string exchange, string instrumentType, string product);
        void GetStrikePrices(string exchange, string instrumentType);
        void GetStrikePrices(string exchange);

        /// <summary>
        /// Запрашивает информацию о действующем сообщении биржи
        /// </summary>
        /// <param name="exchange"></param>
        void GetLastExchangesMessage(string exchange);
        void GetLastMarketMessage(string exchange);

        /// <summary>
        /// Запрашивает список актуальных тиков
        /// </summary>
        /// <param name="exchange"></param>
        void GetInstruments(string exchange);

        /// <summary>
        /// Запрашивает информацию о коитировке
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="instrumentIdentifier"></param>
        void GetLastQuote(string exchange, string instrumentIdentifier);
        /// <summary>
        /// The flag marks identifiers given in their short form.
        /// </summary>
        void GetLastQuote(string exchange, string instrumentIdentifier, bool isShortIdentifiers);

        /// <summary>
        /// Запрашивает список свежайших котировок
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="instrumentIdentifiers">Символы через ;</param>
        void GetLastQuoteArray(string exchange, string instrumentIdentifiers);
        /// <summary>
        /// Several identifiers go in one string separated by ";".
        /// </summary>
        void GetLastQuoteArray(string exchange, string instrumentIdentifiers, bool isShortIdentifiers);

        /// <summary>
        /// Запрашивает список свежайших котировок для OptionChain
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="product"></param>
        /// <param name="expiry"></param>
        /// <param name="optionType"></param>
        /// <param name="strikePrice"></param>
        void GetLastQuoteOptionChain(string exchange, string product, string expiry, string optionType, string strikePrice);

        void GetLastQuoteOptionChain(string exchange, string product, string expiry, string optionType);

        void GetLastQuoteOptionChain(string exchange, string product, string expiry);

        void GetLastQuoteOptionChain(string exchange, string product);

        /// <summary>
        /// Запрашивает стейтменты бирж
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="periodicity"></param>
        /// <param name="period"></param>
        /// <param name="instrumentType"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>

        void GetExchangeSnapshots(string exchange, String periodicity, int period, string instrumentType, DateTime from, DateTime to);
        void GetExchangeSnapshots(string exchange, String periodicity, int period, string instrumentType, DateTime from);
        void GetExchangeSnapshots(string exchange, String periodicity, int period, string instrumentType);
        void GetExchangeSnapshots(string exchange, String periodicity, int period);
        void GetExchangeSnapshots(string exchange, String periodicity);
        /// <summary>
        /// The overloads are told apart only by their parameter types, so a new one must not repeat
        /// an existing signature.
        /// </summary>
        void GetExchangeSnapshots(string exchange);
        void GetExchangeSnapshots(string exchange, int period, string instrumentType, DateTime from, DateTime to);
        void GetExchangeSnapshots(string exchange, string periodicity, string instrumentType, DateTime from, DateTime to);
        void GetExchangeSnapshots(string exchange, String periodicity, int period, DateTime from, DateTime to);
        void GetExchangeSnapshots(string exchange, string instrumentType, DateTime from, DateTime to);
        void GetExchangeSnapshots(string exchange, int period, DateTime from, DateTime to);
        void GetExchangeSnapshots(string exchange, int period, string instrumentType, DateTime from);
        void GetExchangeSnapshots(string exchange, string periodicity, string instrumentType, DateTime from);
        void GetExchangeSnapshots(string exchange, String periodicity, int period, DateTime from);
        void GetExchangeSnapshots(string exchange, DateTime from, DateTime to);
        void GetExchangeSnapshots(string exchange, string instrumentType, DateTime from);
        void GetExchangeSnapshots(string exchange, string periodicity, string instrumentType);
        void GetExchangeSnapshots(string exchange, int period, DateTime from);
        void GetExchangeSnapshots(string exchange, int period, string instrumentType);
        void GetExchangeSnapshots(string exchange, int period);
        void GetExchangeSnapshots(string exchange, DateTime from);


        /// <summary>
        /// Запрашивает стейтменты биржи
        /// </summary>
        /// <param name="exchange"></param>
        /// <param name="instrumentIdentifiers"></param>
        /// <param name="periodicity"></param>
        /// <param name="period"></param>
        void GetSnapshot(string exchange, string instrumentIdentifiers, int periodicity, int period);
        /// <summary>
        /// Identifiers here are separated by ";", as in GetLastQuoteArray.
        /// </summary>
        void GetSnapshot(string exchange, string instrumentIdentifiers, int periodicity, int period, bool isShortIdentifier);

        /// <summary>
        /// Запрашивает информацию о лимитации
        /// </summary>
        /// <param name="xml"></param>
        void GetLimitation(bool xml);

        /// <summary>
        /// Запрашивает информацию о сервере
        /// </summary>
        void GetServerInfo();

    }
}
