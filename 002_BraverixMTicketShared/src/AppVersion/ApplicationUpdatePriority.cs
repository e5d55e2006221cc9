namespace Braverix.MTicket.Shared.AppVersion
{
    /// <summary>
    /// Niveau de mise a jour de l'application
    /// </summary>
    public enum ApplicationUpdatePriority
    {
        /// <summary>
        /// Aucune mise à jour
        /// </summary>
        Optional = 0,

        /// <summary>
        /// Mise à jour recommandée
        /// </summary>
        Recommended = 1,

        /// <summary>
        /// Mise à jour obligatoire, à une date programmée ou tout de suite
        /// </summary>
        Mandatory = 2
    }
}
