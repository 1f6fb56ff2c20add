using System.Runtime.InteropServices;

namespace syraVik.DataStream
{
    /// <summary>
    /// Описывает методы интерфейсов, у которых есть возможность сохранять в строку
    /// </summary>
    [ComVisible(false)]
    public interface IQuery
    {
        /// <summary>
        /// The message type byte that goes with the packed query.
        /// </summary>
        byte MsgID { get;}
        /// <summary>
        /// The reference that callbacks return as refState.
        /// </summary>
        string RefState { get;}
        /// <summary>
        /// Запаковывает настройки в массив байт
        /// </summary>
        /// <param name="AES_key"></param>
        /// <returns></returns>
        byte[] GetBytes(byte[] AES_key);

        /// <summary>
        /// Возвращает строку со значениями полей запроса
        /// </summary>
        /// <returns></returns>
        string[] GetCsvLines();

        /// <summary>
        /// Записывает в csv файл
        /// </summary>
        /// <param name="path"></param>
        /// <param name="append"></param>
        void SaveToCsv(string path, bool append);

        /// <summary>
        /// Возвращает строку со значениями полей запроса
        /// </summary>
        /// <returns></returns>
        string GetCsv();

    }

    /// <summary>
    /// The numeric values may be sent on the wire, so they must not be renumbered.
    /// </summary>
    [ComVisible(false)]
    public enum HistoryType : byte
    {
        Tick = 0,
        Minute = 1,
        Hour = 2,
        Day = 3,
        Week = 4,
        Month = 5
    }

    /// <summary>
    /// Numbering matches HistoryType from Minute to Day.
    /// </summary>
    [ComVisible(false)]
    public enum PeriodicityType : byte
    {
        MINUTE = 1,
        HOUR = 2,
        DAY = 3
    }
}
