using System;

namespace Braverix.MTicket.Shared.AppVersion
{
    /// <summary>
    /// Résultat du calcul du niveau de mise a jour
    /// </summary>
    public class ApplicationUpdateLevelResult
    {
        /// <summary>
        /// Niveau de mise a jour.
        /// 0 : aucune mise à jour
        /// 1 : recommandé
        /// 2 : obligatoire une date programmer (start + 5j)
        /// 3 : obligatoire tout de suite
        /// </summary>
        public ApplicationUpdatePriority UpdatePriority { get; set; }

        /// <summary>
        /// Date de fin de tolerance de mise a jour (en 3j)
        /// </summary>
        public DateTimeOffset? MandatoryUpdateDate { get; set; }

     
    }
}
