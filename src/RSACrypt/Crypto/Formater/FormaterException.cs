namespace RSACrypt.Crypto.Formater
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Исключение класса форматирования.
    /// </summary>
    [ComVisible(false)]
    class FormaterException : Exception
    {
        /// <summary>
        /// Конструктор инициализирующий состояние класса.
        /// </summary>
        /// <param name="message">Текст ошибки</param>
        public FormaterException(string message) : base(message)
        {
        }
    }
}
