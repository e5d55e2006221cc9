namespace MobileTicket.Forms.Localisation {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Translations {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Translations() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MobileTicket.Forms.Localisation.Translations", typeof(Translations).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ACCOUNTSERVICE_MAXATTEMPTS_MESSAGE {
            get {
                return ResourceManager.GetString("ACCOUNTSERVICE_MAXATTEMPTS_MESSAGE", resourceCulture);
            }
        }
        
        internal static string ACTIVATEDATTOHUMANREADABLECONVERTER_YESTERDAY_AT {
            get {
                return ResourceManager.GetString("ACTIVATEDATTOHUMANREADABLECONVERTER_YESTERDAY_AT", resourceCulture);
            }
        }
        
        internal static string ACTIVATEDBIKEITEM_DISPLAYCODE {
            get {
                return ResourceManager.GetString("ACTIVATEDBIKEITEM_DISPLAYCODE", resourceCulture);
            }
        }
        
        internal static string ACTIVATEDTRAVELITEM_EXPIRED {
            get {
                return ResourceManager.GetString("ACTIVATEDTRAVELITEM_EXPIRED", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETREPORTVIEWMODEL_ADDPASSENGER {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETREPORTVIEWMODEL_ADDPASSENGER", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETREPORTVIEWMODEL_ADDPASSENGERERRORBUTTON {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETREPORTVIEWMODEL_ADDPASSENGERERRORBUTTON", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETREPORTVIEWMODEL_ADDPASSENGERERRORMESSAGE {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETREPORTVIEWMODEL_ADDPASSENGERERRORMESSAGE", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETREPORTVIEWMODEL_ADDPASSENGERERRORTITLE {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETREPORTVIEWMODEL_ADDPASSENGERERRORTITLE", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETREPORTVIEWMODEL_CLOSE {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETREPORTVIEWMODEL_CLOSE", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETREPORTVIEWMODEL_ENDVALIDITYDATE {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETREPORTVIEWMODEL_ENDVALIDITYDATE", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETREPORTVIEWMODEL_PASSENGER {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETREPORTVIEWMODEL_PASSENGER", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETREPORTVIEWMODEL_PASSENGERS {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETREPORTVIEWMODEL_PASSENGERS", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETREPORTVIEWMODEL_REMAININGACTIVATION {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETREPORTVIEWMODEL_REMAININGACTIVATION", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETREPORTVIEWMODEL_REMAININGACTIVATIONS {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETREPORTVIEWMODEL_REMAININGACTIVATIONS", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETREPORTVIEWMODEL_STARTVALIDITYDATE {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETREPORTVIEWMODEL_STARTVALIDITYDATE", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETREPORTVIEWMODEL_TICKETVALIDATED {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETREPORTVIEWMODEL_TICKETVALIDATED", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETREPORTVIEWMODEL_TITLE {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETREPORTVIEWMODEL_TITLE", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETVIEW_BUYTICKET {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETVIEW_BUYTICKET", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETVIEW_CHOOSETICKET {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETVIEW_CHOOSETICKET", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETVIEW_MYTICKET {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETVIEW_MYTICKET", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETVIEW_NOCONTRACTS {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETVIEW_NOCONTRACTS", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETVIEW_REFRESHBUTTON {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETVIEW_REFRESHBUTTON", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATABLEON {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATABLEON", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATECANCEL {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATECANCEL", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATEDAT {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATEDAT", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATEMESSAGE {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATEMESSAGE", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATEOK {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATEOK", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATETITLE {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETVIEWMODEL_ACTIVATETITLE", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETVIEWMODEL_REMAININGTRAVELS_PLURAL {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETVIEWMODEL_REMAININGTRAVELS_PLURAL", resourceCulture);
            }
        }
        
        internal static string ACTIVATETRAVELTICKETVIEWMODEL_REMAININGTRAVELS_SINGULAR {
            get {
                return ResourceManager.GetString("ACTIVATETRAVELTICKETVIEWMODEL_REMAININGTRAVELS_SINGULAR", resourceCulture);
            }
        }
        
        internal static string ADDIDPAGE_BUTTON {
            get {
                return ResourceManager.GetString("ADDIDPAGE_BUTTON", resourceCulture);
            }
        }
        
        internal static string ADDIDPAGE_BUTTONFILE {
            get {
                return ResourceManager.GetString("ADDIDPAGE_BUTTONFILE", resourceCulture);
            }
        }
        
        internal static string ADDIDPAGE_CONFIRMATION {
            get {
                return ResourceManager.GetString("ADDIDPAGE_CONFIRMATION", resourceCulture);
            }
        }
        
        internal static string ADDIDPAGE_DESCRIPTION {
            get {
                return ResourceManager.GetString("ADDIDPAGE_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string ADDIDPAGE_TITLE {
            get {
                return ResourceManager.GetString("ADDIDPAGE_TITLE", resourceCulture);
            }
        }
        
        internal static string ADDPARENTAUTHORIZATION_DESCRIPTION {
            get {
                return ResourceManager.GetString("ADDPARENTAUTHORIZATION_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string ADDPARENTAUTHORIZATION_DOWNLOAD {
            get {
                return ResourceManager.GetString("ADDPARENTAUTHORIZATION_DOWNLOAD", resourceCulture);
            }
        }
        
        internal static string ADDPARENTAUTHORIZATION_TITLE {
            get {
                return ResourceManager.GetString("ADDPARENTAUTHORIZATION_TITLE", resourceCulture);
            }
        }
        
        internal static string ADDPHOTOPAGE_BUTTON {
            get {
                return ResourceManager.GetString("ADDPHOTOPAGE_BUTTON", resourceCulture);
            }
        }
        
        internal static string ADDPHOTOPAGE_CONFIRMATION {
            get {
                return ResourceManager.GetString("ADDPHOTOPAGE_CONFIRMATION", resourceCulture);
            }
        }
        
        internal static string ADDPHOTOPAGE_DESCRIPTION {
            get {
                return ResourceManager.GetString("ADDPHOTOPAGE_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string ADDPHOTOPAGE_NOK {
            get {
                return ResourceManager.GetString("ADDPHOTOPAGE_NOK", resourceCulture);
            }
        }
        
        internal static string ADDPHOTOPAGE_OK {
            get {
                return ResourceManager.GetString("ADDPHOTOPAGE_OK", resourceCulture);
            }
        }
        
        internal static string ADDPHOTOPAGE_TITLE {
            get {
                return ResourceManager.GetString("ADDPHOTOPAGE_TITLE", resourceCulture);
            }
        }
        
        internal static string ADDRESIDENCEPAGE_ACCEPTEDDOCUMENTSHINT {
            get {
                return ResourceManager.GetString("ADDRESIDENCEPAGE_ACCEPTEDDOCUMENTSHINT", resourceCulture);
            }
        }
        
        internal static string ADDRESIDENCEPAGE_BUTTON {
            get {
                return ResourceManager.GetString("ADDRESIDENCEPAGE_BUTTON", resourceCulture);
            }
        }
        
        internal static string ADDRESIDENCEPAGE_BUTTONFILE {
            get {
                return ResourceManager.GetString("ADDRESIDENCEPAGE_BUTTONFILE", resourceCulture);
            }
        }
        
        internal static string ADDRESIDENCEPAGE_CONFIRMATION {
            get {
                return ResourceManager.GetString("ADDRESIDENCEPAGE_CONFIRMATION", resourceCulture);
            }
        }
        
        internal static string ADDRESIDENCEPAGE_DESCRIPTION {
            get {
                return ResourceManager.GetString("ADDRESIDENCEPAGE_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string ADDRESIDENCEPAGE_FILETYPES {
            get {
                return ResourceManager.GetString("ADDRESIDENCEPAGE_FILETYPES", resourceCulture);
            }
        }
        
        internal static string ADDRESIDENCEPAGE_MAXFILESIZE {
            get {
                return ResourceManager.GetString("ADDRESIDENCEPAGE_MAXFILESIZE", resourceCulture);
            }
        }
        
        internal static string ADDRESIDENCEPAGE_TITLE {
            get {
                return ResourceManager.GetString("ADDRESIDENCEPAGE_TITLE", resourceCulture);
            }
        }
        
        internal static string AMOUNTTOTOTALCONVERTERFORMAT {
            get {
                return ResourceManager.GetString("AMOUNTTOTOTALCONVERTERFORMAT", resourceCulture);
            }
        }
        
        internal static string BACK_BUTTON_DEFAULT {
            get {
                return ResourceManager.GetString("BACK_BUTTON_DEFAULT", resourceCulture);
            }
        }
        
        internal static string BEACHBIKERENTALVIEW_HOW_LINE1 {
            get {
                return ResourceManager.GetString("BEACHBIKERENTALVIEW_HOW_LINE1", resourceCulture);
            }
        }
        
        internal static string BEACHBIKERENTALVIEW_HOW_SUBTITLE {
            get {
                return ResourceManager.GetString("BEACHBIKERENTALVIEW_HOW_SUBTITLE", resourceCulture);
            }
        }
        
        internal static string BEACHBIKERENTALVIEW_HOW_TITLE {
            get {
                return ResourceManager.GetString("BEACHBIKERENTALVIEW_HOW_TITLE", resourceCulture);
            }
        }
        
        internal static string BEACHBIKERENTALVIEW_MORE_LINE1 {
            get {
                return ResourceManager.GetString("BEACHBIKERENTALVIEW_MORE_LINE1", resourceCulture);
            }
        }
        
        internal static string BEACHBIKERENTALVIEW_MORE_LINK {
            get {
                return ResourceManager.GetString("BEACHBIKERENTALVIEW_MORE_LINK", resourceCulture);
            }
        }
        
        internal static string BEACHBIKERENTALVIEW_MORE_TITLE {
            get {
                return ResourceManager.GetString("BEACHBIKERENTALVIEW_MORE_TITLE", resourceCulture);
            }
        }
        
        internal static string BEACHBIKERENTALVIEW_SUBTITLE {
            get {
                return ResourceManager.GetString("BEACHBIKERENTALVIEW_SUBTITLE", resourceCulture);
            }
        }
        
        internal static string BEACHBIKERENTALVIEW_TITLE {
            get {
                return ResourceManager.GetString("BEACHBIKERENTALVIEW_TITLE", resourceCulture);
            }
        }
        
        internal static string BEACHBIKERENTALVIEW_WHEN_ENDLINE {
            get {
                return ResourceManager.GetString("BEACHBIKERENTALVIEW_WHEN_ENDLINE", resourceCulture);
            }
        }
        
        internal static string BEACHBIKERENTALVIEW_WHEN_LINE1 {
            get {
                return ResourceManager.GetString("BEACHBIKERENTALVIEW_WHEN_LINE1", resourceCulture);
            }
        }
        
        internal static string BEACHBIKERENTALVIEW_WHEN_LINE2 {
            get {
                return ResourceManager.GetString("BEACHBIKERENTALVIEW_WHEN_LINE2", resourceCulture);
            }
        }
        
        internal static string BEACHBIKERENTALVIEW_WHEN_SUBTITLE {
            get {
                return ResourceManager.GetString("BEACHBIKERENTALVIEW_WHEN_SUBTITLE", resourceCulture);
            }
        }
        
        internal static string BEACHBIKERENTALVIEW_WHEN_TITLE {
            get {
                return ResourceManager.GetString("BEACHBIKERENTALVIEW_WHEN_TITLE", resourceCulture);
            }
        }
        
        internal static string BEACHBIKERENTALVIEW_WHERE_LINE1 {
            get {
                return ResourceManager.GetString("BEACHBIKERENTALVIEW_WHERE_LINE1", resourceCulture);
            }
        }
        
        internal static string BEACHBIKERENTALVIEW_WHERE_TITLE {
            get {
                return ResourceManager.GetString("BEACHBIKERENTALVIEW_WHERE_TITLE", resourceCulture);
            }
        }
        
        internal static string BIKELOCATIONMAPBACKDROPVIEW_BIKE {
            get {
                return ResourceManager.GetString("BIKELOCATIONMAPBACKDROPVIEW_BIKE", resourceCulture);
            }
        }
        
        internal static string BIKELOCATIONMAPBACKDROPVIEW_BIKES {
            get {
                return ResourceManager.GetString("BIKELOCATIONMAPBACKDROPVIEW_BIKES", resourceCulture);
            }
        }
        
        internal static string BIKELOCATIONMAPBACKDROPVIEW_BUYTICKET {
            get {
                return ResourceManager.GetString("BIKELOCATIONMAPBACKDROPVIEW_BUYTICKET", resourceCulture);
            }
        }
        
        internal static string BIKELOCATIONMAPBACKDROPVIEW_SHOWTICKET {
            get {
                return ResourceManager.GetString("BIKELOCATIONMAPBACKDROPVIEW_SHOWTICKET", resourceCulture);
            }
        }
        
        internal static string BIKELOCATIONMAPBACKDROPVIEW_SLOT {
            get {
                return ResourceManager.GetString("BIKELOCATIONMAPBACKDROPVIEW_SLOT", resourceCulture);
            }
        }
        
        internal static string BIKELOCATIONMAPBACKDROPVIEW_SLOTS {
            get {
                return ResourceManager.GetString("BIKELOCATIONMAPBACKDROPVIEW_SLOTS", resourceCulture);
            }
        }
        
        internal static string BIKELOCATIONMAPBACKDROPVIEW_USETICKET {
            get {
                return ResourceManager.GetString("BIKELOCATIONMAPBACKDROPVIEW_USETICKET", resourceCulture);
            }
        }
        
        internal static string BIKEPARKACCESSVIEW_TITLE {
            get {
                return ResourceManager.GetString("BIKEPARKACCESSVIEW_TITLE", resourceCulture);
            }
        }
        
        internal static string BIKERENTALHELP_RETURNBIKE1 {
            get {
                return ResourceManager.GetString("BIKERENTALHELP_RETURNBIKE1", resourceCulture);
            }
        }
        
        internal static string BIKERENTALHELP_RETURNBIKE2 {
            get {
                return ResourceManager.GetString("BIKERENTALHELP_RETURNBIKE2", resourceCulture);
            }
        }
        
        internal static string BIKERENTALHELP_TAKINGBIKE1 {
            get {
                return ResourceManager.GetString("BIKERENTALHELP_TAKINGBIKE1", resourceCulture);
            }
        }
        
        internal static string BIKERENTALHELP_TAKINGBIKE2 {
            get {
                return ResourceManager.GetString("BIKERENTALHELP_TAKINGBIKE2", resourceCulture);
            }
        }
        
        internal static string BIKERENTALHELP_USEPADLOCK1 {
            get {
                return ResourceManager.GetString("BIKERENTALHELP_USEPADLOCK1", resourceCulture);
            }
        }
        
        internal static string BIKERENTALHELP_USEPADLOCK2 {
            get {
                return ResourceManager.GetString("BIKERENTALHELP_USEPADLOCK2", resourceCulture);
            }
        }
        
        internal static string BIKERENTALHELP_USEPADLOCK3 {
            get {
                return ResourceManager.GetString("BIKERENTALHELP_USEPADLOCK3", resourceCulture);
            }
        }
        
        internal static string BIKERENTALTICKETSYNTHESISVIEW_BIKERENTALCODE {
            get {
                return ResourceManager.GetString("BIKERENTALTICKETSYNTHESISVIEW_BIKERENTALCODE", resourceCulture);
            }
        }
        
        internal static string BIKERENTALTICKETSYNTHESISVIEW_BIKERENTALHELP_PADLOCK {
            get {
                return ResourceManager.GetString("BIKERENTALTICKETSYNTHESISVIEW_BIKERENTALHELP_PADLOCK", resourceCulture);
            }
        }
        
        internal static string BIKERENTALTICKETSYNTHESISVIEW_BIKERENTALHELP_RETURN {
            get {
                return ResourceManager.GetString("BIKERENTALTICKETSYNTHESISVIEW_BIKERENTALHELP_RETURN", resourceCulture);
            }
        }
        
        internal static string BIKERENTALTICKETSYNTHESISVIEW_BIKERENTALHELP_TAKEABIKE {
            get {
                return ResourceManager.GetString("BIKERENTALTICKETSYNTHESISVIEW_BIKERENTALHELP_TAKEABIKE", resourceCulture);
            }
        }
        
        internal static string BIKERENTALTICKETSYNTHESISVIEW_BIKERENTALPIN {
            get {
                return ResourceManager.GetString("BIKERENTALTICKETSYNTHESISVIEW_BIKERENTALPIN", resourceCulture);
            }
        }
        
        internal static string BIKERENTALTICKETSYNTHESISVIEW_BIKESINUSE {
            get {
                return ResourceManager.GetString("BIKERENTALTICKETSYNTHESISVIEW_BIKESINUSE", resourceCulture);
            }
        }
        
        internal static string BIKERENTALTICKETSYNTHESISVIEW_ESTIMATEAMOUNT {
            get {
                return ResourceManager.GetString("BIKERENTALTICKETSYNTHESISVIEW_ESTIMATEAMOUNT", resourceCulture);
            }
        }
        
        internal static string BLEACCESSVIEW_COMMUNICATIONINPROGRESS {
            get {
                return ResourceManager.GetString("BLEACCESSVIEW_COMMUNICATIONINPROGRESS", resourceCulture);
            }
        }
        
        internal static string BLEACCESSVIEW_DOOROPEN {
            get {
                return ResourceManager.GetString("BLEACCESSVIEW_DOOROPEN", resourceCulture);
            }
        }
        
        internal static string BLEACCESSVIEW_ERROR {
            get {
                return ResourceManager.GetString("BLEACCESSVIEW_ERROR", resourceCulture);
            }
        }
        
        internal static string BLEACCESSVIEW_ERRORWHILEACCESSREQUEST {
            get {
                return ResourceManager.GetString("BLEACCESSVIEW_ERRORWHILEACCESSREQUEST", resourceCulture);
            }
        }
        
        internal static string BLEACCESSVIEW_HOWITWORKS {
            get {
                return ResourceManager.GetString("BLEACCESSVIEW_HOWITWORKS", resourceCulture);
            }
        }
        
        internal static string BLEACCESSVIEW_NEEDPROXIMITY {
            get {
                return ResourceManager.GetString("BLEACCESSVIEW_NEEDPROXIMITY", resourceCulture);
            }
        }
        
        internal static string BLEACCESSVIEW_PROBLEMACCESSDOOR {
            get {
                return ResourceManager.GetString("BLEACCESSVIEW_PROBLEMACCESSDOOR", resourceCulture);
            }
        }
        
        internal static string BLEACCESSVIEW_SEARCHING {
            get {
                return ResourceManager.GetString("BLEACCESSVIEW_SEARCHING", resourceCulture);
            }
        }
        
        internal static string BLEACCESSVIEW_TRYAGAIN {
            get {
                return ResourceManager.GetString("BLEACCESSVIEW_TRYAGAIN", resourceCulture);
            }
        }
        
        internal static string BLEACCESSVIEW_UNABLEACCESS {
            get {
                return ResourceManager.GetString("BLEACCESSVIEW_UNABLEACCESS", resourceCulture);
            }
        }
        
        internal static string BUYPARKINGOFFERVIEW_TITLE {
            get {
                return ResourceManager.GetString("BUYPARKINGOFFERVIEW_TITLE", resourceCulture);
            }
        }
        
        internal static string BUYTRAVELTICKETSSHOPPINGCARTSUMMARYCONTROL_DOORDER {
            get {
                return ResourceManager.GetString("BUYTRAVELTICKETSSHOPPINGCARTSUMMARYCONTROL_DOORDER", resourceCulture);
            }
        }
        
        internal static string BUYTRAVELTICKETSVIEW_ACTIVATE_TAB {
            get {
                return ResourceManager.GetString("BUYTRAVELTICKETSVIEW_ACTIVATE_TAB", resourceCulture);
            }
        }
        
        internal static string BUYTRAVELTICKETSVIEW_BUY_TAB {
            get {
                return ResourceManager.GetString("BUYTRAVELTICKETSVIEW_BUY_TAB", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_BIKERENTAL_2HFREE {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_BIKERENTAL_2HFREE", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_BIKERENTAL_AMOUNT {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_BIKERENTAL_AMOUNT", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_BIKERENTAL_PERHOUR {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_BIKERENTAL_PERHOUR", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_BIKERENTALMSG1 {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_BIKERENTALMSG1", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_BIKERENTALMSG2 {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_BIKERENTALMSG2", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_BIKERENTALMSG3 {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_BIKERENTALMSG3", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_CGV {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_CGV", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_CGV_ACCEPTANCE {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_CGV_ACCEPTANCE", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_CGVAGREEMENT {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_CGVAGREEMENT", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_CGVAGREEMENTS {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_CGVAGREEMENTS", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_CONFIRMBUTTON {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_CONFIRMBUTTON", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_ENDDATE {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_ENDDATE", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_PARKINGDURATION {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_PARKINGDURATION", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_RETURN {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_RETURN", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_SELECT_CARD_TITLE {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_SELECT_CARD_TITLE", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_STARTDATE {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_STARTDATE", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_TITLE {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_TITLE", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEW_TOTAL {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEW_TOTAL", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEWMODEL_BIKERENTALTICKETPENDINGERROR {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEWMODEL_BIKERENTALTICKETPENDINGERROR", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEWMODEL_DISPLAYNAME {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEWMODEL_DISPLAYNAME", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEWMODEL_ORDERERRORBUTTON {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEWMODEL_ORDERERRORBUTTON", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEWMODEL_ORDERERRORMESSAGE {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEWMODEL_ORDERERRORMESSAGE", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEWMODEL_ORDERERRORPARKINGEXPIRED {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEWMODEL_ORDERERRORPARKINGEXPIRED", resourceCulture);
            }
        }
        
        internal static string COMPLETEORDERVIEWMODEL_ORDERERRORTITLE {
            get {
                return ResourceManager.GetString("COMPLETEORDERVIEWMODEL_ORDERERRORTITLE", resourceCulture);
            }
        }
        
        internal static string CONFIRMPARKINGTICKETORDERVIEW_CLOSE {
            get {
                return ResourceManager.GetString("CONFIRMPARKINGTICKETORDERVIEW_CLOSE", resourceCulture);
            }
        }
        
        internal static string CONFIRMPARKINGTICKETORDERVIEW_LICENSEPLATE {
            get {
                return ResourceManager.GetString("CONFIRMPARKINGTICKETORDERVIEW_LICENSEPLATE", resourceCulture);
            }
        }
        
        internal static string CONFIRMTICKETORDERVIEW_ACTIVATELATERBUTTON {
            get {
                return ResourceManager.GetString("CONFIRMTICKETORDERVIEW_ACTIVATELATERBUTTON", resourceCulture);
            }
        }
        
        internal static string CONFIRMTICKETORDERVIEW_ACTIVATENOWBUTTON {
            get {
                return ResourceManager.GetString("CONFIRMTICKETORDERVIEW_ACTIVATENOWBUTTON", resourceCulture);
            }
        }
        
        internal static string CONFIRMTICKETORDERVIEW_OKBUTTON {
            get {
                return ResourceManager.GetString("CONFIRMTICKETORDERVIEW_OKBUTTON", resourceCulture);
            }
        }
        
        internal static string CONFIRMTICKETORDERVIEW_PAYMENTCONFIRMED {
            get {
                return ResourceManager.GetString("CONFIRMTICKETORDERVIEW_PAYMENTCONFIRMED", resourceCulture);
            }
        }
        
        internal static string CONFIRMTICKETORDERVIEW_PAYMENTCONFIRMED_TITLE {
            get {
                return ResourceManager.GetString("CONFIRMTICKETORDERVIEW_PAYMENTCONFIRMED_TITLE", resourceCulture);
            }
        }
        
        internal static string CONFIRMTICKETORDERVIEWMODEL_ERRORACTIVATIONTEXT {
            get {
                return ResourceManager.GetString("CONFIRMTICKETORDERVIEWMODEL_ERRORACTIVATIONTEXT", resourceCulture);
            }
        }
        
        internal static string CREATERESIDENTREQUEST_CAMERASETTINGS {
            get {
                return ResourceManager.GetString("CREATERESIDENTREQUEST_CAMERASETTINGS", resourceCulture);
            }
        }
        
        internal static string CREATERESIDENTREQUEST_CANCELOPENSETTINGS {
            get {
                return ResourceManager.GetString("CREATERESIDENTREQUEST_CANCELOPENSETTINGS", resourceCulture);
            }
        }
        
        internal static string CREATERESIDENTREQUEST_OPENSETTINGS {
            get {
                return ResourceManager.GetString("CREATERESIDENTREQUEST_OPENSETTINGS", resourceCulture);
            }
        }
        
        internal static string CREATERESIDENTREQUEST_SETTINGSTITLE {
            get {
                return ResourceManager.GetString("CREATERESIDENTREQUEST_SETTINGSTITLE", resourceCulture);
            }
        }
        
        internal static string CREATERESIDENTREQUEST_STORAGESETTINGS {
            get {
                return ResourceManager.GetString("CREATERESIDENTREQUEST_STORAGESETTINGS", resourceCulture);
            }
        }
        
        internal static string CREDITCARD_ADD_NEW {
            get {
                return ResourceManager.GetString("CREDITCARD_ADD_NEW", resourceCulture);
            }
        }
        
        internal static string CUSTOMERRESIDENTREQUEST_FILESELECTION_ERROR {
            get {
                return ResourceManager.GetString("CUSTOMERRESIDENTREQUEST_FILESELECTION_ERROR", resourceCulture);
            }
        }
        
        internal static string DEPARTURESVIEW_NOSTOPTIMES {
            get {
                return ResourceManager.GetString("DEPARTURESVIEW_NOSTOPTIMES", resourceCulture);
            }
        }
        
        internal static string ENDDATETOREMAININGTIMEASSTRINGCONVERTER_REMAINING_TIME {
            get {
                return ResourceManager.GetString("ENDDATETOREMAININGTIMEASSTRINGCONVERTER_REMAINING_TIME", resourceCulture);
            }
        }
        
        internal static string ENTERADDRESSVIEW_CITY {
            get {
                return ResourceManager.GetString("ENTERADDRESSVIEW_CITY", resourceCulture);
            }
        }
        
        internal static string ENTERADDRESSVIEW_COUNTRY {
            get {
                return ResourceManager.GetString("ENTERADDRESSVIEW_COUNTRY", resourceCulture);
            }
        }
        
        internal static string ENTERADDRESSVIEW_MANUALENTRY {
            get {
                return ResourceManager.GetString("ENTERADDRESSVIEW_MANUALENTRY", resourceCulture);
            }
        }
        
        internal static string ENTERADDRESSVIEW_NUMBER {
            get {
                return ResourceManager.GetString("ENTERADDRESSVIEW_NUMBER", resourceCulture);
            }
        }
        
        internal static string ENTERADDRESSVIEW_POSTCODE {
            get {
                return ResourceManager.GetString("ENTERADDRESSVIEW_POSTCODE", resourceCulture);
            }
        }
        
        internal static string ENTERADDRESSVIEW_STREET {
            get {
                return ResourceManager.GetString("ENTERADDRESSVIEW_STREET", resourceCulture);
            }
        }
        
        internal static string ENTERADDRESSVIEW_TITLE {
            get {
                return ResourceManager.GetString("ENTERADDRESSVIEW_TITLE", resourceCulture);
            }
        }
        
        internal static string ETICKETSYNTHESISVIEW_ASSETADDRESS {
            get {
                return ResourceManager.GetString("ETICKETSYNTHESISVIEW_ASSETADDRESS", resourceCulture);
            }
        }
        
        internal static string ETICKETSYNTHESISVIEW_BIKERENTALTICKET {
            get {
                return ResourceManager.GetString("ETICKETSYNTHESISVIEW_BIKERENTALTICKET", resourceCulture);
            }
        }
        
        internal static string ETICKETSYNTHESISVIEW_EXPIRATIONHOUR {
            get {
                return ResourceManager.GetString("ETICKETSYNTHESISVIEW_EXPIRATIONHOUR", resourceCulture);
            }
        }
        
        internal static string ETICKETSYNTHESISVIEW_PARKINGTICKET {
            get {
                return ResourceManager.GetString("ETICKETSYNTHESISVIEW_PARKINGTICKET", resourceCulture);
            }
        }
        
        internal static string ETICKETSYNTHESISVIEW_PARKINGZONETITLE {
            get {
                return ResourceManager.GetString("ETICKETSYNTHESISVIEW_PARKINGZONETITLE", resourceCulture);
            }
        }
        
        internal static string ETICKETSYNTHESISVIEW_PURCHASEHOUR {
            get {
                return ResourceManager.GetString("ETICKETSYNTHESISVIEW_PURCHASEHOUR", resourceCulture);
            }
        }
        
        internal static string ETICKETSYNTHESISVIEW_SHOWBIKETICKET {
            get {
                return ResourceManager.GetString("ETICKETSYNTHESISVIEW_SHOWBIKETICKET", resourceCulture);
            }
        }
        
        internal static string EULAVIEW_ACCEPT_BUTTON {
            get {
                return ResourceManager.GetString("EULAVIEW_ACCEPT_BUTTON", resourceCulture);
            }
        }
        
        internal static string GENERAL_MODAL_GPS {
            get {
                return ResourceManager.GetString("GENERAL_MODAL_GPS", resourceCulture);
            }
        }
        
        internal static string GENERAL_MODAL_GPS_OFF {
            get {
                return ResourceManager.GetString("GENERAL_MODAL_GPS_OFF", resourceCulture);
            }
        }
        
        internal static string GENERAL_MODAL_NO {
            get {
                return ResourceManager.GetString("GENERAL_MODAL_NO", resourceCulture);
            }
        }
        
        internal static string GENERAL_MODAL_YES {
            get {
                return ResourceManager.GetString("GENERAL_MODAL_YES", resourceCulture);
            }
        }
        
        internal static string GLOBAL_ERRORMODAL_NETWORKDISCONNECTED {
            get {
                return ResourceManager.GetString("GLOBAL_ERRORMODAL_NETWORKDISCONNECTED", resourceCulture);
            }
        }
        
        internal static string GLOBAL_ERRORMODAL_RETURN {
            get {
                return ResourceManager.GetString("GLOBAL_ERRORMODAL_RETURN", resourceCulture);
            }
        }
        
        internal static string GLOBAL_ERRORMODAL_TITLE {
            get {
                return ResourceManager.GetString("GLOBAL_ERRORMODAL_TITLE", resourceCulture);
            }
        }
        
        internal static string GLOBAL_ERRORMODAL_UNABLECONNECT {
            get {
                return ResourceManager.GetString("GLOBAL_ERRORMODAL_UNABLECONNECT", resourceCulture);
            }
        }
        
        internal static string GLOBALLOADING_TITLE {
            get {
                return ResourceManager.GetString("GLOBALLOADING_TITLE", resourceCulture);
            }
        }
        
        internal static string HOMEPAGEMAPVIEW_PMR_NAVIGATETO {
            get {
                return ResourceManager.GetString("HOMEPAGEMAPVIEW_PMR_NAVIGATETO", resourceCulture);
            }
        }
        
        internal static string HOMEPAGEMAPVIEW_PMR_PARK {
            get {
                return ResourceManager.GetString("HOMEPAGEMAPVIEW_PMR_PARK", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_ACCOUNTTAB {
            get {
                return ResourceManager.GetString("HOMEVIEW_ACCOUNTTAB", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_ACTIVATED_SINCEFORMAT {
            get {
                return ResourceManager.GetString("HOMEVIEW_ACTIVATED_SINCEFORMAT", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_AVAILABLESOON {
            get {
                return ResourceManager.GetString("HOMEVIEW_AVAILABLESOON", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_BEACHBIKE {
            get {
                return ResourceManager.GetString("HOMEVIEW_BEACHBIKE", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_BEACHBIKE_TIMEOUT {
            get {
                return ResourceManager.GetString("HOMEVIEW_BEACHBIKE_TIMEOUT", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_BIKE_BUTTON {
            get {
                return ResourceManager.GetString("HOMEVIEW_BIKE_BUTTON", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_BIKEPARK {
            get {
                return ResourceManager.GetString("HOMEVIEW_BIKEPARK", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_BIKEPARK_BUTTON {
            get {
                return ResourceManager.GetString("HOMEVIEW_BIKEPARK_BUTTON", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_BIKERENTALTAB {
            get {
                return ResourceManager.GetString("HOMEVIEW_BIKERENTALTAB", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_ETICKETPENDING {
            get {
                return ResourceManager.GetString("HOMEVIEW_ETICKETPENDING", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_HOMETAB {
            get {
                return ResourceManager.GetString("HOMEVIEW_HOMETAB", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_I_MANAGE_MY_PARKING_BUTTON {
            get {
                return ResourceManager.GetString("HOMEVIEW_I_MANAGE_MY_PARKING_BUTTON", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_I_WISH_TO_TRAVEL_BUTTON {
            get {
                return ResourceManager.GetString("HOMEVIEW_I_WISH_TO_TRAVEL_BUTTON", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_MODULAUTOTAB {
            get {
                return ResourceManager.GetString("HOMEVIEW_MODULAUTOTAB", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_MY_ACCOUNT_BUTTON {
            get {
                return ResourceManager.GetString("HOMEVIEW_MY_ACCOUNT_BUTTON", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_P_AND_R_BUTTON {
            get {
                return ResourceManager.GetString("HOMEVIEW_P_AND_R_BUTTON", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_PARKANDRIDE {
            get {
                return ResourceManager.GetString("HOMEVIEW_PARKANDRIDE", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_PARKINGPMRTAB {
            get {
                return ResourceManager.GetString("HOMEVIEW_PARKINGPMRTAB", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_PARKINGTAB {
            get {
                return ResourceManager.GetString("HOMEVIEW_PARKINGTAB", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_PARKINGTAB_FREE {
            get {
                return ResourceManager.GetString("HOMEVIEW_PARKINGTAB_FREE", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_PARKINGTAB_OCCUPIED {
            get {
                return ResourceManager.GetString("HOMEVIEW_PARKINGTAB_OCCUPIED", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_PARKINGTAB_UNKNOW {
            get {
                return ResourceManager.GetString("HOMEVIEW_PARKINGTAB_UNKNOW", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_PATRIMONY {
            get {
                return ResourceManager.GetString("HOMEVIEW_PATRIMONY", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_RESIDENTTEASER {
            get {
                return ResourceManager.GetString("HOMEVIEW_RESIDENTTEASER", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_TRAVELTAB {
            get {
                return ResourceManager.GetString("HOMEVIEW_TRAVELTAB", resourceCulture);
            }
        }
        
        internal static string HOMEVIEW_TRAVELTAB_ACTIVATE {
            get {
                return ResourceManager.GetString("HOMEVIEW_TRAVELTAB_ACTIVATE", resourceCulture);
            }
        }
        
        internal static string HTTPRESPONSEMESSAGEEXTENSIONS_DESERIALIZEJSONASASYNC_INVALIDCONTENTTYPE {
            get {
                return ResourceManager.GetString("HTTPRESPONSEMESSAGEEXTENSIONS_DESERIALIZEJSONASASYNC_INVALIDCONTENTTYPE", resourceCulture);
            }
        }
        
        internal static string IDENTITYFORMVIEW_ADDRESS {
            get {
                return ResourceManager.GetString("IDENTITYFORMVIEW_ADDRESS", resourceCulture);
            }
        }
        
        internal static string IDENTITYFORMVIEW_ADDRESS_EDIT {
            get {
                return ResourceManager.GetString("IDENTITYFORMVIEW_ADDRESS_EDIT", resourceCulture);
            }
        }
        
        internal static string IDENTITYFORMVIEW_BIRTHDATE {
            get {
                return ResourceManager.GetString("IDENTITYFORMVIEW_BIRTHDATE", resourceCulture);
            }
        }
        
        internal static string IDENTITYFORMVIEW_DAY {
            get {
                return ResourceManager.GetString("IDENTITYFORMVIEW_DAY", resourceCulture);
            }
        }
        
        internal static string IDENTITYFORMVIEW_EMAIL {
            get {
                return ResourceManager.GetString("IDENTITYFORMVIEW_EMAIL", resourceCulture);
            }
        }
        
        internal static string IDENTITYFORMVIEW_FIRSTNAME {
            get {
                return ResourceManager.GetString("IDENTITYFORMVIEW_FIRSTNAME", resourceCulture);
            }
        }
        
        internal static string IDENTITYFORMVIEW_FORM_ERROR {
            get {
                return ResourceManager.GetString("IDENTITYFORMVIEW_FORM_ERROR", resourceCulture);
            }
        }
        
        internal static string IDENTITYFORMVIEW_FORM_INVALIDFORMAT {
            get {
                return ResourceManager.GetString("IDENTITYFORMVIEW_FORM_INVALIDFORMAT", resourceCulture);
            }
        }
        
        internal static string IDENTITYFORMVIEW_FORM_REQUIRED {
            get {
                return ResourceManager.GetString("IDENTITYFORMVIEW_FORM_REQUIRED", resourceCulture);
            }
        }
        
        internal static string IDENTITYFORMVIEW_MODIFY {
            get {
                return ResourceManager.GetString("IDENTITYFORMVIEW_MODIFY", resourceCulture);
            }
        }
        
        internal static string IDENTITYFORMVIEW_MONTH {
            get {
                return ResourceManager.GetString("IDENTITYFORMVIEW_MONTH", resourceCulture);
            }
        }
        
        internal static string IDENTITYFORMVIEW_NAME {
            get {
                return ResourceManager.GetString("IDENTITYFORMVIEW_NAME", resourceCulture);
            }
        }
        
        internal static string IDENTITYFORMVIEW_SALECONDITIONS_ACCEPTANCE {
            get {
                return ResourceManager.GetString("IDENTITYFORMVIEW_SALECONDITIONS_ACCEPTANCE", resourceCulture);
            }
        }
        
        internal static string IDENTITYFORMVIEW_SAVE {
            get {
                return ResourceManager.GetString("IDENTITYFORMVIEW_SAVE", resourceCulture);
            }
        }
        
        internal static string IDENTITYFORMVIEW_YEAR {
            get {
                return ResourceManager.GetString("IDENTITYFORMVIEW_YEAR", resourceCulture);
            }
        }
        
        internal static string NEXTSTOPCONVERTER_CLOSE {
            get {
                return ResourceManager.GetString("NEXTSTOPCONVERTER_CLOSE", resourceCulture);
            }
        }
        
        internal static string NEXTSTOPCONVERTER_IN {
            get {
                return ResourceManager.GetString("NEXTSTOPCONVERTER_IN", resourceCulture);
            }
        }
        
        internal static string NEXTSTOPCONVERTER_IN_MIN {
            get {
                return ResourceManager.GetString("NEXTSTOPCONVERTER_IN_MIN", resourceCulture);
            }
        }
        
        internal static string NEXTSTOPCONVERTER_NOTIMESTOP {
            get {
                return ResourceManager.GetString("NEXTSTOPCONVERTER_NOTIMESTOP", resourceCulture);
            }
        }
        
        internal static string NEXTSTOPCONVERTER_THEN {
            get {
                return ResourceManager.GetString("NEXTSTOPCONVERTER_THEN", resourceCulture);
            }
        }
        
        internal static string NOTIFICATION_TICKET_HAS__EXPIRED_MESSAGE {
            get {
                return ResourceManager.GetString("NOTIFICATION_TICKET_HAS__EXPIRED_MESSAGE", resourceCulture);
            }
        }
        
        internal static string NOTIFICATION_TICKET_HAS_EXPIRED_TITLE {
            get {
                return ResourceManager.GetString("NOTIFICATION_TICKET_HAS_EXPIRED_TITLE", resourceCulture);
            }
        }
        
        internal static string NOTIFICATION_TICKET_WILL_EXPIRE_MESSAGE {
            get {
                return ResourceManager.GetString("NOTIFICATION_TICKET_WILL_EXPIRE_MESSAGE", resourceCulture);
            }
        }
        
        internal static string NOTIFICATION_TICKET_WILL_EXPIRE_TITLE {
            get {
                return ResourceManager.GetString("NOTIFICATION_TICKET_WILL_EXPIRE_TITLE", resourceCulture);
            }
        }
        
        internal static string PARKANDRIDEHELPVIEW_MANUALTITLE1 {
            get {
                return ResourceManager.GetString("PARKANDRIDEHELPVIEW_MANUALTITLE1", resourceCulture);
            }
        }
        
        internal static string PARKANDRIDEHELPVIEW_MANUALTITLE2 {
            get {
                return ResourceManager.GetString("PARKANDRIDEHELPVIEW_MANUALTITLE2", resourceCulture);
            }
        }
        
        internal static string PARKANDRIDEHELPVIEW_MANUALTITLE3 {
            get {
                return ResourceManager.GetString("PARKANDRIDEHELPVIEW_MANUALTITLE3", resourceCulture);
            }
        }
        
        internal static string PARKANDRIDEHELPVIEW_SUBTITLE {
            get {
                return ResourceManager.GetString("PARKANDRIDEHELPVIEW_SUBTITLE", resourceCulture);
            }
        }
        
        internal static string PARKANDRIDEHELPVIEW_TEXT1 {
            get {
                return ResourceManager.GetString("PARKANDRIDEHELPVIEW_TEXT1", resourceCulture);
            }
        }
        
        internal static string PARKANDRIDEHELPVIEW_TEXT2 {
            get {
                return ResourceManager.GetString("PARKANDRIDEHELPVIEW_TEXT2", resourceCulture);
            }
        }
        
        internal static string PARKANDRIDEHELPVIEW_TEXT3 {
            get {
                return ResourceManager.GetString("PARKANDRIDEHELPVIEW_TEXT3", resourceCulture);
            }
        }
        
        internal static string PARKANDRIDEHELPVIEW_TEXT4 {
            get {
                return ResourceManager.GetString("PARKANDRIDEHELPVIEW_TEXT4", resourceCulture);
            }
        }
        
        internal static string PARKANDRIDEHELPVIEW_TEXT5 {
            get {
                return ResourceManager.GetString("PARKANDRIDEHELPVIEW_TEXT5", resourceCulture);
            }
        }
        
        internal static string PARKANDRIDEHELPVIEW_TITLE {
            get {
                return ResourceManager.GetString("PARKANDRIDEHELPVIEW_TITLE", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAP_LOCALIZEME {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAP_LOCALIZEME", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAP_SEARCH {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAP_SEARCH", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAP_SELECT {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAP_SELECT", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAPVIEW_ASSET {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAPVIEW_ASSET", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAPVIEW_ASSETERROR {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAPVIEW_ASSETERROR", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAPVIEW_NOPROFILE {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAPVIEW_NOPROFILE", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAPVIEW_PARKZONE {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAPVIEW_PARKZONE", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAPVIEW_PMRPARKING_FREE {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAPVIEW_PMRPARKING_FREE", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAPVIEW_PMRPARKING_OCCUPIED {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAPVIEW_PMRPARKING_OCCUPIED", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAPVIEW_PMRPARKING_UNKNOW {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAPVIEW_PMRPARKING_UNKNOW", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAPVIEW_TITLE {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAPVIEW_TITLE", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAPVIEWMODEL_CLOSEBUTTON {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAPVIEWMODEL_CLOSEBUTTON", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAPVIEWMODEL_LOCATIONERROR {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAPVIEWMODEL_LOCATIONERROR", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAPVIEWMODEL_LOCATIONERRORRETURN {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAPVIEWMODEL_LOCATIONERRORRETURN", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAPVIEWMODEL_LOCATIONERRORTITLE {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAPVIEWMODEL_LOCATIONERRORTITLE", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAPVIEWMODEL_PAYBUTTON {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAPVIEWMODEL_PAYBUTTON", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAPVIEWMODEL_PINLABEL {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAPVIEWMODEL_PINLABEL", resourceCulture);
            }
        }
        
        internal static string PARKINGLOCATIONMAPVIEWMODEL_ZOOMINFORMATION {
            get {
                return ResourceManager.GetString("PARKINGLOCATIONMAPVIEWMODEL_ZOOMINFORMATION", resourceCulture);
            }
        }
        
        internal static string PARKINGOFFERPROFILESVIEWMODEL_ERRORMESSAGE {
            get {
                return ResourceManager.GetString("PARKINGOFFERPROFILESVIEWMODEL_ERRORMESSAGE", resourceCulture);
            }
        }
        
        internal static string PARKINGTICKETSYNTHESISVIEWMODEL_EXTENSIONFAIL {
            get {
                return ResourceManager.GetString("PARKINGTICKETSYNTHESISVIEWMODEL_EXTENSIONFAIL", resourceCulture);
            }
        }
        
        internal static string PAYMENTEXCEPTION_APPROVEWITHID {
            get {
                return ResourceManager.GetString("PAYMENTEXCEPTION_APPROVEWITHID", resourceCulture);
            }
        }
        
        internal static string PAYMENTEXCEPTION_AUTHENTICATIONREFUSED {
            get {
                return ResourceManager.GetString("PAYMENTEXCEPTION_AUTHENTICATIONREFUSED", resourceCulture);
            }
        }
        
        internal static string PAYMENTEXCEPTION_CARDNOTSUPPORTED {
            get {
                return ResourceManager.GetString("PAYMENTEXCEPTION_CARDNOTSUPPORTED", resourceCulture);
            }
        }
        
        internal static string PAYMENTEXCEPTION_CVCINCORRECT {
            get {
                return ResourceManager.GetString("PAYMENTEXCEPTION_CVCINCORRECT", resourceCulture);
            }
        }
        
        internal static string PAYMENTEXCEPTION_DEFAULTMESSAGE {
            get {
                return ResourceManager.GetString("PAYMENTEXCEPTION_DEFAULTMESSAGE", resourceCulture);
            }
        }
        
        internal static string PAYMENTEXCEPTION_EXPIREDCARD {
            get {
                return ResourceManager.GetString("PAYMENTEXCEPTION_EXPIREDCARD", resourceCulture);
            }
        }
        
        internal static string PAYMENTEXCEPTION_EXPIRYDATE {
            get {
                return ResourceManager.GetString("PAYMENTEXCEPTION_EXPIRYDATE", resourceCulture);
            }
        }
        
        internal static string PAYMENTEXCEPTION_INCORRECTNUMBER {
            get {
                return ResourceManager.GetString("PAYMENTEXCEPTION_INCORRECTNUMBER", resourceCulture);
            }
        }
        
        internal static string PAYMENTEXCEPTION_INSUFFICIENTFUND {
            get {
                return ResourceManager.GetString("PAYMENTEXCEPTION_INSUFFICIENTFUND", resourceCulture);
            }
        }
        
        internal static string PAYMENTEXCEPTION_ISSUERNOTAVAILABLE {
            get {
                return ResourceManager.GetString("PAYMENTEXCEPTION_ISSUERNOTAVAILABLE", resourceCulture);
            }
        }
        
        internal static string PAYMENTEXCEPTION_REFUSEDBYBANK {
            get {
                return ResourceManager.GetString("PAYMENTEXCEPTION_REFUSEDBYBANK", resourceCulture);
            }
        }
        
        internal static string PAYMENTEXCEPTION_TEXTMODEDECLINE {
            get {
                return ResourceManager.GetString("PAYMENTEXCEPTION_TEXTMODEDECLINE", resourceCulture);
            }
        }
        
        internal static string PAYMENTSERVICE_FAILUREERRORFORMAT {
            get {
                return ResourceManager.GetString("PAYMENTSERVICE_FAILUREERRORFORMAT", resourceCulture);
            }
        }
        
        internal static string PAYMENTSERVICE_OBSOLETETRANSACTIONERRROR {
            get {
                return ResourceManager.GetString("PAYMENTSERVICE_OBSOLETETRANSACTIONERRROR", resourceCulture);
            }
        }
        
        internal static string PAYMENTSERVICE_TIMEOUT3DSECURE {
            get {
                return ResourceManager.GetString("PAYMENTSERVICE_TIMEOUT3DSECURE", resourceCulture);
            }
        }
        
        internal static string PAYMENTSERVICE_TIMEOUTERRROR {
            get {
                return ResourceManager.GetString("PAYMENTSERVICE_TIMEOUTERRROR", resourceCulture);
            }
        }
        
        internal static string PRODUCTORDERITEMCONTROL_INFO_OK {
            get {
                return ResourceManager.GetString("PRODUCTORDERITEMCONTROL_INFO_OK", resourceCulture);
            }
        }
        
        internal static string PRODUCTORDERITEMCONTROL_INFOTITLE {
            get {
                return ResourceManager.GetString("PRODUCTORDERITEMCONTROL_INFOTITLE", resourceCulture);
            }
        }
        
        internal static string QUANTITYTOARTICLECOUNTCONVERTER_PLURALFORMAT {
            get {
                return ResourceManager.GetString("QUANTITYTOARTICLECOUNTCONVERTER_PLURALFORMAT", resourceCulture);
            }
        }
        
        internal static string QUANTITYTOARTICLECOUNTCONVERTER_SINGULARFORMAT {
            get {
                return ResourceManager.GetString("QUANTITYTOARTICLECOUNTCONVERTER_SINGULARFORMAT", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_ASKREGISTERCARD {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_ASKREGISTERCARD", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_CREDITCARDNUMBER {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_CREDITCARDNUMBER", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_CVV {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_CVV", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_ERRORCREDITCARDNUMBER {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_ERRORCREDITCARDNUMBER", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_ERRORCVV {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_ERRORCVV", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_ERROREXPIRYDATE_FORMAT {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_ERROREXPIRYDATE_FORMAT", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_ERROREXPIRYDATE_FUTURE {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_ERROREXPIRYDATE_FUTURE", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_ERRORNAME {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_ERRORNAME", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_EXPIRYDATE {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_EXPIRYDATE", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_FIELDREQUIRED {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_FIELDREQUIRED", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_NAME {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_NAME", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_REGISTER {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_REGISTER", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_REGISTRATIONFAILED {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_REGISTRATIONFAILED", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_REGISTRATIONINPROGRESS {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_REGISTRATIONINPROGRESS", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_REGISTRATIONSUCCEEDED {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_REGISTRATIONSUCCEEDED", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_RETURN {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_RETURN", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_SECURITYMSG1 {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_SECURITYMSG1", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_SECURITYMSG2 {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_SECURITYMSG2", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEW_TITLE {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEW_TITLE", resourceCulture);
            }
        }
        
        internal static string REGISTERCREDITCARDVIEWMODEL_REGISTRATIONERRORMESSAGE {
            get {
                return ResourceManager.GetString("REGISTERCREDITCARDVIEWMODEL_REGISTRATIONERRORMESSAGE", resourceCulture);
            }
        }
        
        internal static string REGISTERVEHICLEVIEW_NUMBERPLATE {
            get {
                return ResourceManager.GetString("REGISTERVEHICLEVIEW_NUMBERPLATE", resourceCulture);
            }
        }
        
        internal static string REGISTERVEHICLEVIEW_PMR_CARD_TEXT {
            get {
                return ResourceManager.GetString("REGISTERVEHICLEVIEW_PMR_CARD_TEXT", resourceCulture);
            }
        }
        
        internal static string REGISTERVEHICLEVIEW_PMR_CARD_TITLE {
            get {
                return ResourceManager.GetString("REGISTERVEHICLEVIEW_PMR_CARD_TITLE", resourceCulture);
            }
        }
        
        internal static string REGISTERVEHICLEVIEW_PMR_OPTION_TITLE {
            get {
                return ResourceManager.GetString("REGISTERVEHICLEVIEW_PMR_OPTION_TITLE", resourceCulture);
            }
        }
        
        internal static string REGISTERVEHICLEVIEW_REGISTERBUTTON {
            get {
                return ResourceManager.GetString("REGISTERVEHICLEVIEW_REGISTERBUTTON", resourceCulture);
            }
        }
        
        internal static string REGISTERVEHICLEVIEW_TAB {
            get {
                return ResourceManager.GetString("REGISTERVEHICLEVIEW_TAB", resourceCulture);
            }
        }
        
        internal static string REGISTERVEHICLEVIEW_TITLE {
            get {
                return ResourceManager.GetString("REGISTERVEHICLEVIEW_TITLE", resourceCulture);
            }
        }
        
        internal static string REGISTERVEHICLEVIEW_VEHICLENAME {
            get {
                return ResourceManager.GetString("REGISTERVEHICLEVIEW_VEHICLENAME", resourceCulture);
            }
        }
        
        internal static string REGISTERVEHICLEVIEWMODEL_ERRORMMESSAGE {
            get {
                return ResourceManager.GetString("REGISTERVEHICLEVIEWMODEL_ERRORMMESSAGE", resourceCulture);
            }
        }
        
        internal static string REMAININGTIMESPANCONVERTER_DAY {
            get {
                return ResourceManager.GetString("REMAININGTIMESPANCONVERTER_DAY", resourceCulture);
            }
        }
        
        internal static string REMAININGTIMESPANCONVERTER_DAYS {
            get {
                return ResourceManager.GetString("REMAININGTIMESPANCONVERTER_DAYS", resourceCulture);
            }
        }
        
        internal static string REQUESTREVIEW_CANCEL {
            get {
                return ResourceManager.GetString("REQUESTREVIEW_CANCEL", resourceCulture);
            }
        }
        
        internal static string REQUESTREVIEW_COMMENT_PLACEHOLDER {
            get {
                return ResourceManager.GetString("REQUESTREVIEW_COMMENT_PLACEHOLDER", resourceCulture);
            }
        }
        
        internal static string REQUESTREVIEW_DO_NOT_DISPLAY_AGAIN {
            get {
                return ResourceManager.GetString("REQUESTREVIEW_DO_NOT_DISPLAY_AGAIN", resourceCulture);
            }
        }
        
        internal static string REQUESTREVIEW_MAYBE_LATER {
            get {
                return ResourceManager.GetString("REQUESTREVIEW_MAYBE_LATER", resourceCulture);
            }
        }
        
        internal static string REQUESTREVIEW_SEND {
            get {
                return ResourceManager.GetString("REQUESTREVIEW_SEND", resourceCulture);
            }
        }
        
        internal static string REQUESTREVIEW_THANK_YOU {
            get {
                return ResourceManager.GetString("REQUESTREVIEW_THANK_YOU", resourceCulture);
            }
        }
        
        internal static string REQUESTREVIEW_TITLE {
            get {
                return ResourceManager.GetString("REQUESTREVIEW_TITLE", resourceCulture);
            }
        }
        
        internal static string REQUESTREVIEW_TITLE_NOT_SATISFIED {
            get {
                return ResourceManager.GetString("REQUESTREVIEW_TITLE_NOT_SATISFIED", resourceCulture);
            }
        }
        
        internal static string RESIDENT_APPLYBUTTON {
            get {
                return ResourceManager.GetString("RESIDENT_APPLYBUTTON", resourceCulture);
            }
        }
        
        internal static string RESIDENT_CONFIRMATION_CGVAGREEMENTS {
            get {
                return ResourceManager.GetString("RESIDENT_CONFIRMATION_CGVAGREEMENTS", resourceCulture);
            }
        }
        
        internal static string RESIDENT_CONFIRMATION_DIALOG_BUTTON {
            get {
                return ResourceManager.GetString("RESIDENT_CONFIRMATION_DIALOG_BUTTON", resourceCulture);
            }
        }
        
        internal static string RESIDENT_CONFIRMATION_DIALOG_TEXTE {
            get {
                return ResourceManager.GetString("RESIDENT_CONFIRMATION_DIALOG_TEXTE", resourceCulture);
            }
        }
        
        internal static string RESIDENT_CONFIRMATION_DIALOG_TITLE {
            get {
                return ResourceManager.GetString("RESIDENT_CONFIRMATION_DIALOG_TITLE", resourceCulture);
            }
        }
        
        internal static string RESIDENT_CONFIRMATION_PARENTAUTHORIZATION_BUTTON {
            get {
                return ResourceManager.GetString("RESIDENT_CONFIRMATION_PARENTAUTHORIZATION_BUTTON", resourceCulture);
            }
        }
        
        internal static string RESIDENT_CONFIRMATION_PARENTAUTHORIZATIONTEXT {
            get {
                return ResourceManager.GetString("RESIDENT_CONFIRMATION_PARENTAUTHORIZATIONTEXT", resourceCulture);
            }
        }
        
        internal static string RESIDENT_CONFIRMATION_SENDBUTTON {
            get {
                return ResourceManager.GetString("RESIDENT_CONFIRMATION_SENDBUTTON", resourceCulture);
            }
        }
        
        internal static string RESIDENT_CONFIRMATION_TEXTE {
            get {
                return ResourceManager.GetString("RESIDENT_CONFIRMATION_TEXTE", resourceCulture);
            }
        }
        
        internal static string RESIDENT_CONFIRMATION_TITLE {
            get {
                return ResourceManager.GetString("RESIDENT_CONFIRMATION_TITLE", resourceCulture);
            }
        }
        
        internal static string RESIDENT_CONFIRMATION_USEINFO {
            get {
                return ResourceManager.GetString("RESIDENT_CONFIRMATION_USEINFO", resourceCulture);
            }
        }
        
        internal static string RESIDENT_CURRENTPROFILE {
            get {
                return ResourceManager.GetString("RESIDENT_CURRENTPROFILE", resourceCulture);
            }
        }
        
        internal static string RESIDENT_INTRO {
            get {
                return ResourceManager.GetString("RESIDENT_INTRO", resourceCulture);
            }
        }
        
        internal static string RESIDENT_INTRO2 {
            get {
                return ResourceManager.GetString("RESIDENT_INTRO2", resourceCulture);
            }
        }
        
        internal static string RESIDENT_OPENREQUEST {
            get {
                return ResourceManager.GetString("RESIDENT_OPENREQUEST", resourceCulture);
            }
        }
        
        internal static string RESIDENT_REFUSED_REQUEST {
            get {
                return ResourceManager.GetString("RESIDENT_REFUSED_REQUEST", resourceCulture);
            }
        }
        
        internal static string RESIDENT_TABNAME {
            get {
                return ResourceManager.GetString("RESIDENT_TABNAME", resourceCulture);
            }
        }
        
        internal static string RESIDENTREQUEST_FILETYPES {
            get {
                return ResourceManager.GetString("RESIDENTREQUEST_FILETYPES", resourceCulture);
            }
        }
        
        internal static string RESIDENTREQUEST_MAXFILESIZE_IMAGE {
            get {
                return ResourceManager.GetString("RESIDENTREQUEST_MAXFILESIZE_IMAGE", resourceCulture);
            }
        }
        
        internal static string RESIDENTREQUEST_MAXFILESIZE_PDF {
            get {
                return ResourceManager.GetString("RESIDENTREQUEST_MAXFILESIZE_PDF", resourceCulture);
            }
        }
        
        internal static string RESIDENTREQUESTVIEW_ONLYONEPASS {
            get {
                return ResourceManager.GetString("RESIDENTREQUESTVIEW_ONLYONEPASS", resourceCulture);
            }
        }
        
        internal static string RESIDENTREQUESTVIEW_PANEL1_PASS18
        {
            get {
                return ResourceManager.GetString("RESIDENTREQUESTVIEW_PANEL1_PASS18", resourceCulture);
            }
        }
        
        internal static string RESIDENTREQUESTVIEW_PANEL1_PASS65 {
            get {
                return ResourceManager.GetString("RESIDENTREQUESTVIEW_PANEL1_PASS65", resourceCulture);
            }
        }
        
        internal static string RESIDENTREQUESTVIEW_PANEL1_TITLE {
            get {
                return ResourceManager.GetString("RESIDENTREQUESTVIEW_PANEL1_TITLE", resourceCulture);
            }
        }
        
        internal static string RESIDENTREQUESTVIEW_PANEL2_PASSWE {
            get {
                return ResourceManager.GetString("RESIDENTREQUESTVIEW_PANEL2_PASSWE", resourceCulture);
            }
        }
        
        internal static string RESIDENTREQUESTVIEW_PANEL2_TITLE {
            get {
                return ResourceManager.GetString("RESIDENTREQUESTVIEW_PANEL2_TITLE", resourceCulture);
            }
        }
        
        internal static string RESIDENTREQUESTVIEW_REQUESTINFO1 {
            get {
                return ResourceManager.GetString("RESIDENTREQUESTVIEW_REQUESTINFO1", resourceCulture);
            }
        }
        
        internal static string RESIDENTREQUESTVIEW_REQUESTINFO2 {
            get {
                return ResourceManager.GetString("RESIDENTREQUESTVIEW_REQUESTINFO2", resourceCulture);
            }
        }
        
        internal static string RESIDENTREQUESTVIEW_SUBTITLE {
            get {
                return ResourceManager.GetString("RESIDENTREQUESTVIEW_SUBTITLE", resourceCulture);
            }
        }
        
        internal static string RESIDENTREQUESTVIEW_TITLE {
            get {
                return ResourceManager.GetString("RESIDENTREQUESTVIEW_TITLE", resourceCulture);
            }
        }
        
        internal static string RESIDENTREQUESTVIEWMODEL_LINKACCOUNTREQUIRED_MESSAGE {
            get {
                return ResourceManager.GetString("RESIDENTREQUESTVIEWMODEL_LINKACCOUNTREQUIRED_MESSAGE", resourceCulture);
            }
        }
        
        internal static string RESIDENTREQUESTVIEWMODEL_LINKACCOUNTREQUIRED_OK {
            get {
                return ResourceManager.GetString("RESIDENTREQUESTVIEWMODEL_LINKACCOUNTREQUIRED_OK", resourceCulture);
            }
        }
        
        internal static string RESIDENTREQUESTVIEWMODEL_LINKACCOUNTREQUIRED_TITLE {
            get {
                return ResourceManager.GetString("RESIDENTREQUESTVIEWMODEL_LINKACCOUNTREQUIRED_TITLE", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_AMOUNTERROR {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_AMOUNTERROR", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_CONFIRM {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_CONFIRM", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_CONFIRMUPDATEOFFER {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_CONFIRMUPDATEOFFER", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_DAYDESCRIPTORINFEWDAYS {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_DAYDESCRIPTORINFEWDAYS", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_DAYDESCRIPTORTODAY {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_DAYDESCRIPTORTODAY", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_DAYDESCRIPTORTOMORROW {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_DAYDESCRIPTORTOMORROW", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_ENDAT {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_ENDAT", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_EXPIREATSELECTION {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_EXPIREATSELECTION", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_FPSWARNING {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_FPSWARNING", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_HOUR {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_HOUR", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_MAXIMALDURATION {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_MAXIMALDURATION", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_MINIMALDURATION {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_MINIMALDURATION", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_MINUTES {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_MINUTES", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_PROMOTION {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_PROMOTION", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_STARTAT {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_STARTAT", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_TITLE {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_TITLE", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_TOTAL {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_TOTAL", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEW_UPDATEOFFER {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEW_UPDATEOFFER", resourceCulture);
            }
        }
        
        internal static string SETPARKINGOFFERVIEWMODEL_ERROR_UPDATEOFFER_TEXT {
            get {
                return ResourceManager.GetString("SETPARKINGOFFERVIEWMODEL_ERROR_UPDATEOFFER_TEXT", resourceCulture);
            }
        }
        
        internal static string TIMESPANTOPARKINGDURATIONCONVERTER_DAYFORMAT {
            get {
                return ResourceManager.GetString("TIMESPANTOPARKINGDURATIONCONVERTER_DAYFORMAT", resourceCulture);
            }
        }
        
        internal static string TIMESPANTOPARKINGDURATIONCONVERTER_DAYSFORMAT {
            get {
                return ResourceManager.GetString("TIMESPANTOPARKINGDURATIONCONVERTER_DAYSFORMAT", resourceCulture);
            }
        }
        
        internal static string TIMESPANTOPARKINGDURATIONCONVERTER_FORMAT {
            get {
                return ResourceManager.GetString("TIMESPANTOPARKINGDURATIONCONVERTER_FORMAT", resourceCulture);
            }
        }
        
        internal static string TRAVELTICKET_VALIDFROM {
            get {
                return ResourceManager.GetString("TRAVELTICKET_VALIDFROM", resourceCulture);
            }
        }
        
        internal static string TRAVELTICKETCAROUSELVIEWITEM_EXPIRED {
            get {
                return ResourceManager.GetString("TRAVELTICKETCAROUSELVIEWITEM_EXPIRED", resourceCulture);
            }
        }
        
        internal static string TRAVELTICKETSCAROUSELVIEW_LOADING {
            get {
                return ResourceManager.GetString("TRAVELTICKETSCAROUSELVIEW_LOADING", resourceCulture);
            }
        }
        
        internal static string TRAVELTICKETSVIEW_TITLE {
            get {
                return ResourceManager.GetString("TRAVELTICKETSVIEW_TITLE", resourceCulture);
            }
        }
        
        internal static string TRAVELTICKETSYNTHESISVIEW_ACTIVATEDSINCE {
            get {
                return ResourceManager.GetString("TRAVELTICKETSYNTHESISVIEW_ACTIVATEDSINCE", resourceCulture);
            }
        }
        
        internal static string TRAVELTICKETSYNTHESISVIEW_ACTIVATEDSINCEFORMAT {
            get {
                return ResourceManager.GetString("TRAVELTICKETSYNTHESISVIEW_ACTIVATEDSINCEFORMAT", resourceCulture);
            }
        }
        
        internal static string TRAVELTICKETSYNTHESISVIEW_BUSCONTROLMESSAGE {
            get {
                return ResourceManager.GetString("TRAVELTICKETSYNTHESISVIEW_BUSCONTROLMESSAGE", resourceCulture);
            }
        }
        
        internal static string TRAVELTICKETSYNTHESISVIEW_CLOSEWINDOW {
            get {
                return ResourceManager.GetString("TRAVELTICKETSYNTHESISVIEW_CLOSEWINDOW", resourceCulture);
            }
        }
        
        internal static string TRAVELTICKETSYNTHESISVIEW_EXPIRED {
            get {
                return ResourceManager.GetString("TRAVELTICKETSYNTHESISVIEW_EXPIRED", resourceCulture);
            }
        }
        
        internal static string TRAVELTICKETSYNTHESISVIEW_EXTEND {
            get {
                return ResourceManager.GetString("TRAVELTICKETSYNTHESISVIEW_EXTEND", resourceCulture);
            }
        }
        
        internal static string TRAVELTICKETSYNTHESISVIEW_PASSENGERCOUNT {
            get {
                return ResourceManager.GetString("TRAVELTICKETSYNTHESISVIEW_PASSENGERCOUNT", resourceCulture);
            }
        }
        
        internal static string TRAVELTICKETSYNTHESISVIEW_REMAININGCOUNTFORMAT {
            get {
                return ResourceManager.GetString("TRAVELTICKETSYNTHESISVIEW_REMAININGCOUNTFORMAT", resourceCulture);
            }
        }
        
        internal static string TRAVELTICKETSYNTHESISVIEW_REMAININGTIME {
            get {
                return ResourceManager.GetString("TRAVELTICKETSYNTHESISVIEW_REMAININGTIME", resourceCulture);
            }
        }
        
        internal static string TRAVELTICKETSYNTHESISVIEW_SHOWBIKETICKET {
            get {
                return ResourceManager.GetString("TRAVELTICKETSYNTHESISVIEW_SHOWBIKETICKET", resourceCulture);
            }
        }
        
        internal static string TRAVELTICKETSYNTHESISVIEW_VALIDUNTIL {
            get {
                return ResourceManager.GetString("TRAVELTICKETSYNTHESISVIEW_VALIDUNTIL", resourceCulture);
            }
        }
        
        internal static string UPDATEAPPLICATION_MANDATORY_CONFIRM {
            get {
                return ResourceManager.GetString("UPDATEAPPLICATION_MANDATORY_CONFIRM", resourceCulture);
            }
        }
        
        internal static string UPDATEAPPLICATION_MANDATORY_LATER {
            get {
                return ResourceManager.GetString("UPDATEAPPLICATION_MANDATORY_LATER", resourceCulture);
            }
        }
        
        internal static string UPDATEAPPLICATION_MANDATORY_MESSAGE_LATER {
            get {
                return ResourceManager.GetString("UPDATEAPPLICATION_MANDATORY_MESSAGE_LATER", resourceCulture);
            }
        }
        
        internal static string UPDATEAPPLICATION_MANDATORY_MESSAGE_NOW {
            get {
                return ResourceManager.GetString("UPDATEAPPLICATION_MANDATORY_MESSAGE_NOW", resourceCulture);
            }
        }
        
        internal static string UPDATEAPPLICATION_MANDATORY_TITLE {
            get {
                return ResourceManager.GetString("UPDATEAPPLICATION_MANDATORY_TITLE", resourceCulture);
            }
        }
        
        internal static string UPDATEAPPLICATION_RECOMMENDED_CANCEL {
            get {
                return ResourceManager.GetString("UPDATEAPPLICATION_RECOMMENDED_CANCEL", resourceCulture);
            }
        }
        
        internal static string UPDATEAPPLICATION_RECOMMENDED_CONFIRM {
            get {
                return ResourceManager.GetString("UPDATEAPPLICATION_RECOMMENDED_CONFIRM", resourceCulture);
            }
        }
        
        internal static string UPDATEAPPLICATION_RECOMMENDED_MESSAGE {
            get {
                return ResourceManager.GetString("UPDATEAPPLICATION_RECOMMENDED_MESSAGE", resourceCulture);
            }
        }
        
        internal static string UPDATEAPPLICATION_RECOMMENDED_TITLE {
            get {
                return ResourceManager.GetString("UPDATEAPPLICATION_RECOMMENDED_TITLE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKCHOOSEMODEVIEW_NEWACCOUNT_BUTTON {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKCHOOSEMODEVIEW_NEWACCOUNT_BUTTON", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKCHOOSEMODEVIEW_NEWACCOUNT_SUBTITLE {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKCHOOSEMODEVIEW_NEWACCOUNT_SUBTITLE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKCHOOSEMODEVIEW_NEWACCOUNT_TITLE {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKCHOOSEMODEVIEW_NEWACCOUNT_TITLE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKCHOOSEMODEVIEW_TRANSFERACCOUNT_BUTTON {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKCHOOSEMODEVIEW_TRANSFERACCOUNT_BUTTON", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKCHOOSEMODEVIEW_TRANSFERACCOUNT_SUBTITLE {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKCHOOSEMODEVIEW_TRANSFERACCOUNT_SUBTITLE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKCHOOSEMODEVIEW_TRANSFERACCOUNT_TITLE {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKCHOOSEMODEVIEW_TRANSFERACCOUNT_TITLE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_NEWACCOUNTMODAL_MESSAGE {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_NEWACCOUNTMODAL_MESSAGE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_NEWACCOUNTMODAL_NO {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_NEWACCOUNTMODAL_NO", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_NEWACCOUNTMODAL_TITLE {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_NEWACCOUNTMODAL_TITLE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_NEWACCOUNTMODAL_YES {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_NEWACCOUNTMODAL_YES", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_TRANSFERACCOUNTMODAL_MESSAGE {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_TRANSFERACCOUNTMODAL_MESSAGE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_TRANSFERACCOUNTMODAL_NO {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_TRANSFERACCOUNTMODAL_NO", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_TRANSFERACCOUNTMODAL_TITLE {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_TRANSFERACCOUNTMODAL_TITLE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_TRANSFERACCOUNTMODAL_YES {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKCHOOSEMODEVIEWMODEL_TRANSFERACCOUNTMODAL_YES", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKCONFIRMATIONVIEWMODEL_TRANSFERACCOUNTMODAL_MESSAGE {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKCONFIRMATIONVIEWMODEL_TRANSFERACCOUNTMODAL_MESSAGE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKCONFIRMATIONVIEWMODEL_TRANSFERACCOUNTMODAL_TITLE {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKCONFIRMATIONVIEWMODEL_TRANSFERACCOUNTMODAL_TITLE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKCONFIRMATIONVIEWMODEL_TRANSFERACCOUNTMODAL_YES {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKCONFIRMATIONVIEWMODEL_TRANSFERACCOUNTMODAL_YES", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKMAILVIEWMODEL_CONFIRMMAIL_MESSAGE {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKMAILVIEWMODEL_CONFIRMMAIL_MESSAGE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKMAILVIEWMODEL_CONFIRMMAIL_OK {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKMAILVIEWMODEL_CONFIRMMAIL_OK", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATALINKMAILVIEWMODEL_CONFIRMMAIL_TITLE {
            get {
                return ResourceManager.GetString("USERACCOUNTDATALINKMAILVIEWMODEL_CONFIRMMAIL_TITLE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATAVIEW_CUSTOMERKEY_TITLE {
            get {
                return ResourceManager.GetString("USERACCOUNTDATAVIEW_CUSTOMERKEY_TITLE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATAVIEW_CUSTOMERMAIL_SUBTITLE {
            get {
                return ResourceManager.GetString("USERACCOUNTDATAVIEW_CUSTOMERMAIL_SUBTITLE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATAVIEW_CUSTOMERMAIL_TITLE {
            get {
                return ResourceManager.GetString("USERACCOUNTDATAVIEW_CUSTOMERMAIL_TITLE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATAVIEW_DELETEACCOUNT_SUBTITLE {
            get {
                return ResourceManager.GetString("USERACCOUNTDATAVIEW_DELETEACCOUNT_SUBTITLE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTDATAVIEW_DELETEACCOUNT_TITLE {
            get {
                return ResourceManager.GetString("USERACCOUNTDATAVIEW_DELETEACCOUNT_TITLE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTHISTORY_VIEW_CONTACT_TAB {
            get {
                return ResourceManager.GetString("USERACCOUNTHISTORY_VIEW_CONTACT_TAB", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTHISTORY_VIEW_SALESCONDITIONS_TAB {
            get {
                return ResourceManager.GetString("USERACCOUNTHISTORY_VIEW_SALESCONDITIONS_TAB", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTHISTORYVIEW_TAB {
            get {
                return ResourceManager.GetString("USERACCOUNTHISTORYVIEW_TAB", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTHISTORYVIEWMODEL_DISPLAYNAME {
            get {
                return ResourceManager.GetString("USERACCOUNTHISTORYVIEWMODEL_DISPLAYNAME", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD {
            get {
                return ResourceManager.GetString("USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD_CANCEL {
            get {
                return ResourceManager.GetString("USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD_CANCEL", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD_LASTMONTH {
            get {
                return ResourceManager.GetString("USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD_LASTMONTH", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD_THISMONTH {
            get {
                return ResourceManager.GetString("USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD_THISMONTH", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD_YEAR {
            get {
                return ResourceManager.GetString("USERACCOUNTHISTORYVIEWMODEL_SELECTPERIOD_YEAR", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTHISTORYVIEWMODEL_UNABLETOFINDRECEIPTMESSAGE {
            get {
                return ResourceManager.GetString("USERACCOUNTHISTORYVIEWMODEL_UNABLETOFINDRECEIPTMESSAGE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTLINKMODEVIEW_TAB {
            get {
                return ResourceManager.GetString("USERACCOUNTLINKMODEVIEW_TAB", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTLINKVIEW_EMAILACCOUNT {
            get {
                return ResourceManager.GetString("USERACCOUNTLINKVIEW_EMAILACCOUNT", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTLINKVIEW_EMAILACCOUNT_CONFIRM {
            get {
                return ResourceManager.GetString("USERACCOUNTLINKVIEW_EMAILACCOUNT_CONFIRM", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTLINKVIEW_EMAILACCOUNT_MAIL {
            get {
                return ResourceManager.GetString("USERACCOUNTLINKVIEW_EMAILACCOUNT_MAIL", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTLINKVIEW_EMAILACCOUNT_MAILERRORNAME {
            get {
                return ResourceManager.GetString("USERACCOUNTLINKVIEW_EMAILACCOUNT_MAILERRORNAME", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTLINKVIEW_EMAILACCOUNT_MAILPLACEHOLDER {
            get {
                return ResourceManager.GetString("USERACCOUNTLINKVIEW_EMAILACCOUNT_MAILPLACEHOLDER", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTLINKVIEW_EMAILACCOUNT_RETURN {
            get {
                return ResourceManager.GetString("USERACCOUNTLINKVIEW_EMAILACCOUNT_RETURN", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTLINKVIEW_EMAILACCOUNT_TRANSFERMESSAGE {
            get {
                return ResourceManager.GetString("USERACCOUNTLINKVIEW_EMAILACCOUNT_TRANSFERMESSAGE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTLINKVIEW_EMAILACCOUNT_UPDATE {
            get {
                return ResourceManager.GetString("USERACCOUNTLINKVIEW_EMAILACCOUNT_UPDATE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTLINKVIEW_EMAILACCOUNT_WRONGCODE {
            get {
                return ResourceManager.GetString("USERACCOUNTLINKVIEW_EMAILACCOUNT_WRONGCODE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTLINKVIEW_EMAILACCOUNTSTATE_MAILVALIDATED {
            get {
                return ResourceManager.GetString("USERACCOUNTLINKVIEW_EMAILACCOUNTSTATE_MAILVALIDATED", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTLINKVIEW_EMAILACCOUNTSTATE_MAILVALIDATIONPENDING {
            get {
                return ResourceManager.GetString("USERACCOUNTLINKVIEW_EMAILACCOUNTSTATE_MAILVALIDATIONPENDING", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTLINKVIEW_EMAILACCOUNTSTATE_TRANSFERVALIDATIONPENDING {
            get {
                return ResourceManager.GetString("USERACCOUNTLINKVIEW_EMAILACCOUNTSTATE_TRANSFERVALIDATIONPENDING", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTLINKVIEW_ENTERTRANSFERCODE {
            get {
                return ResourceManager.GetString("USERACCOUNTLINKVIEW_ENTERTRANSFERCODE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTLINKVIEW_LINKMESSAGE {
            get {
                return ResourceManager.GetString("USERACCOUNTLINKVIEW_LINKMESSAGE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTLINKVIEWMODEL_DISPLAYNAME {
            get {
                return ResourceManager.GetString("USERACCOUNTLINKVIEWMODEL_DISPLAYNAME", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTPAYMENTMODEVIEW_TAB {
            get {
                return ResourceManager.GetString("USERACCOUNTPAYMENTMODEVIEW_TAB", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTPAYMENTMODEVIEWMODEL_LOADINGCARD_ERROR {
            get {
                return ResourceManager.GetString("USERACCOUNTPAYMENTMODEVIEWMODEL_LOADINGCARD_ERROR", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTREMOVEVIEW_TAB {
            get {
                return ResourceManager.GetString("USERACCOUNTREMOVEVIEW_TAB", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTREMOVEVIEWMODEL_CONFIRM_BUTTON {
            get {
                return ResourceManager.GetString("USERACCOUNTREMOVEVIEWMODEL_CONFIRM_BUTTON", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTREMOVEVIEWMODEL_CONFIRM_CANCEL {
            get {
                return ResourceManager.GetString("USERACCOUNTREMOVEVIEWMODEL_CONFIRM_CANCEL", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTREMOVEVIEWMODEL_CONFIRM_MESSAGE {
            get {
                return ResourceManager.GetString("USERACCOUNTREMOVEVIEWMODEL_CONFIRM_MESSAGE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTREMOVEVIEWMODEL_CONFIRM_TITLE {
            get {
                return ResourceManager.GetString("USERACCOUNTREMOVEVIEWMODEL_CONFIRM_TITLE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTREMOVEVIEWMODEL_CONFIRM_YES {
            get {
                return ResourceManager.GetString("USERACCOUNTREMOVEVIEWMODEL_CONFIRM_YES", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTREMOVEVIEWMODEL_FAIL {
            get {
                return ResourceManager.GetString("USERACCOUNTREMOVEVIEWMODEL_FAIL", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTREMOVEVIEWMODEL_SUCCESS_MESSAGE {
            get {
                return ResourceManager.GetString("USERACCOUNTREMOVEVIEWMODEL_SUCCESS_MESSAGE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTREMOVEVIEWMODEL_SUCCESS_TITLE {
            get {
                return ResourceManager.GetString("USERACCOUNTREMOVEVIEWMODEL_SUCCESS_TITLE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTREMOVEVIEWMODEL_TITLE {
            get {
                return ResourceManager.GetString("USERACCOUNTREMOVEVIEWMODEL_TITLE", resourceCulture);
            }
        }
        
        internal static string USERACCOUNTVIEWMODEL_DISPLAYNAME {
            get {
                return ResourceManager.GetString("USERACCOUNTVIEWMODEL_DISPLAYNAME", resourceCulture);
            }
        }
        
        internal static string USERPAYMENTMETHODSVIEW_ADDPAYMENTMETHODBUTTON {
            get {
                return ResourceManager.GetString("USERPAYMENTMETHODSVIEW_ADDPAYMENTMETHODBUTTON", resourceCulture);
            }
        }
        
        internal static string USERPAYMENTMETHODSVIEW_COMFIRMDELETION_MESSAGE {
            get {
                return ResourceManager.GetString("USERPAYMENTMETHODSVIEW_COMFIRMDELETION_MESSAGE", resourceCulture);
            }
        }
        
        internal static string USERPAYMENTMETHODSVIEW_COMFIRMDELETION_NO {
            get {
                return ResourceManager.GetString("USERPAYMENTMETHODSVIEW_COMFIRMDELETION_NO", resourceCulture);
            }
        }
        
        internal static string USERPAYMENTMETHODSVIEW_COMFIRMDELETION_TITLE {
            get {
                return ResourceManager.GetString("USERPAYMENTMETHODSVIEW_COMFIRMDELETION_TITLE", resourceCulture);
            }
        }
        
        internal static string USERPAYMENTMETHODSVIEW_COMFIRMDELETION_YES {
            get {
                return ResourceManager.GetString("USERPAYMENTMETHODSVIEW_COMFIRMDELETION_YES", resourceCulture);
            }
        }
        
        internal static string USERPAYMENTMETHODSVIEW_DROP {
            get {
                return ResourceManager.GetString("USERPAYMENTMETHODSVIEW_DROP", resourceCulture);
            }
        }
        
        internal static string USERPAYMENTMETHODSVIEWMODEL_DISPLAYNAME {
            get {
                return ResourceManager.GetString("USERPAYMENTMETHODSVIEWMODEL_DISPLAYNAME", resourceCulture);
            }
        }
        
        internal static string VALIDUNTILTOHUMANREADABLECONVERTER_TOMORROW_AT {
            get {
                return ResourceManager.GetString("VALIDUNTILTOHUMANREADABLECONVERTER_TOMORROW_AT", resourceCulture);
            }
        }
        
        internal static string VEHICLELISTVIEW_REGISTERVEHICLE {
            get {
                return ResourceManager.GetString("VEHICLELISTVIEW_REGISTERVEHICLE", resourceCulture);
            }
        }
        
        internal static string VEHICLELISTVIEW_TAB {
            get {
                return ResourceManager.GetString("VEHICLELISTVIEW_TAB", resourceCulture);
            }
        }
        
        internal static string VEHICLELISTVIEWMODEL_CHOOSECAR {
            get {
                return ResourceManager.GetString("VEHICLELISTVIEWMODEL_CHOOSECAR", resourceCulture);
            }
        }
        
        internal static string VEHICLELISTVIEWMODEL_COMFIRMDELETION_MESSAGE {
            get {
                return ResourceManager.GetString("VEHICLELISTVIEWMODEL_COMFIRMDELETION_MESSAGE", resourceCulture);
            }
        }
        
        internal static string VEHICLELISTVIEWMODEL_COMFIRMDELETION_NO {
            get {
                return ResourceManager.GetString("VEHICLELISTVIEWMODEL_COMFIRMDELETION_NO", resourceCulture);
            }
        }
        
        internal static string VEHICLELISTVIEWMODEL_COMFIRMDELETION_YES {
            get {
                return ResourceManager.GetString("VEHICLELISTVIEWMODEL_COMFIRMDELETION_YES", resourceCulture);
            }
        }
        
        internal static string VEHICLELISTVIEWMODEL_DELETE_ERRORMESSAGE {
            get {
                return ResourceManager.GetString("VEHICLELISTVIEWMODEL_DELETE_ERRORMESSAGE", resourceCulture);
            }
        }
        
        internal static string VEHICLELISTVIEWMODEL_DELETE_TITLE {
            get {
                return ResourceManager.GetString("VEHICLELISTVIEWMODEL_DELETE_TITLE", resourceCulture);
            }
        }
        
        internal static string VEHICLELISTVIEWMODEL_PMRLD_MESSAGE {
            get {
                return ResourceManager.GetString("VEHICLELISTVIEWMODEL_PMRLD_MESSAGE", resourceCulture);
            }
        }
        
        internal static string VEHICLELISTVIEWMODEL_PMRLD_TITLE {
            get {
                return ResourceManager.GetString("VEHICLELISTVIEWMODEL_PMRLD_TITLE", resourceCulture);
            }
        }
        
        internal static string VEHICLELISTVIEWMODEL_PUSHTODELETE {
            get {
                return ResourceManager.GetString("VEHICLELISTVIEWMODEL_PUSHTODELETE", resourceCulture);
            }
        }
        
        internal static string VEHICLELISTVIEWMODEL_TITLE {
            get {
                return ResourceManager.GetString("VEHICLELISTVIEWMODEL_TITLE", resourceCulture);
            }
        }
    }
}
