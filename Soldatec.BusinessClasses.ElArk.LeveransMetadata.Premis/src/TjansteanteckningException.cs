using System;

namespace Soldatec.BusinessClasses.ElArk.LeveransMetadata.Premis {

    /// <summary>
    /// Undantag för fel som uppstår i Tjänsteanteckning.
    /// </summary>
    public class TjansteanteckningException : Exception {
        /// <summary>
        /// Skapa undantaget med ett meddelande.
        /// </summary>
        public TjansteanteckningException(string meddelande) : base(meddelande) {
        }
        /// <summary>
        /// Skapa undantaget utan meddelande.
        /// </summary>
        public TjansteanteckningException() {
        }
        /// <summary>
        /// Skapa undantaget med ett meddelande och ett originalfel.
        /// </summary>
        public TjansteanteckningException(string message, Exception innerException) : base(message, innerException) {
        }
    }
}
