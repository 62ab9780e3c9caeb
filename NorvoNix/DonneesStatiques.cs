/*
 * Holds fixed lookup data: maps from codes to labels for identity documents, service ids and API
 * response codes, plus factories for operator lists. Each Get call builds a new collection, so
 * changes one caller makes to its list do not reach other callers.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NorvoNix
{
    public static class DonneesStatiques
    {
        /// <summary>
        /// Keys are codes and values are display labels, e.g. SEJOUR is shown as Carte de séjour.
        /// </summary>
        public static Dictionary<string, string> TypePieceIdentite = new Dictionary<string, string>
        {
            { "CNI", "CNI" },
            { "PASSEPORT", "Passeport" },
            { "SEJOUR", "Carte de séjour" },
        };

        /// <summary>
        /// Each key maps to itself, so a lookup returns the same code.
        /// </summary>
        public static Dictionary<string, string> ServiceID = new Dictionary<string, string>
        {
            { "BANKTOWALET", "BANKTOWALET" },
            { "BANKTOAIRTIME", "BANKTOAIRTIME" },
            { "WALETTOBANK", "WALETTOBANK" },
        };

        /// <summary>
        /// SUCCES maps to the text "200", so any comparison against it must use a status formatted
        /// as a string.
        /// </summary>
        public static Dictionary<string, string> APIResponseType = new Dictionary<string, string>
        {
            { "SUCCES", "200" },
        };

        // Sigle is what TraitementFunction.getOperator gives for the operator's numbers.
        public static ObservableCollection<OperateurMobileMoney> GetOperateurMobileMoney()
        {
            // Nom is the displayed name and Logo is an image file name; the comment above explains
            // the role of Sigle.
            return new ObservableCollection<OperateurMobileMoney>
            {
                new OperateurMobileMoney { Nom = "Orange Money", Logo = "om.png", Sigle = "ORANGE", Abr = "OM" },
                new OperateurMobileMoney { Nom = "MTN Mobile Money", Logo = "momo.png", Sigle = "MTN", Abr = "MOMO" },
            };
        }

        // Abr is what TraitementFunction.getOperator gives for the operator's numbers.
        public static ObservableCollection<OperateurMobileMoney> GetOperateurTransfereCredit()
        {
            return new ObservableCollection<OperateurMobileMoney>
            {
                new OperateurMobileMoney { Nom = "Orange", Logo = "orange.png", Sigle = "Orange", Abr = "ORANGE" },
                new OperateurMobileMoney { Nom = "MTN", Logo = "mtn.png", Sigle = "MTN", Abr = "MTN" },
                new OperateurMobileMoney { Nom = "Nexttel", Logo = "nexttel.png", Sigle = "Nexttel", Abr = "NEXTTEL" },
            };
        }
    }
}
