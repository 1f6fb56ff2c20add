using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result
{
    /// <summary>
    /// Описывает результаты операции
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOperationResult
    {
        /// <summary>
        /// Возвращает значение, указывающее успешность выполнения операции
        /// </summary>
        bool Success { get; set; }

        /// <summary>
        /// Возвращает сообщение, хранящее подробные сведения об ошибке операции
        /// </summary>
        string Message { get; set; }
    }
}
