namespace briveZa.Properties {
    using System;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der Option /str erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("briveZa.Properties.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die (Wird von dieser Windows Version nicht unterstütz) ähnelt.
        /// </summary>
        public static string _Wird_von_dieser_Windows_Version_nicht_unterstütz_ {
            get {
                return ResourceManager.GetString("(Wird von dieser Windows Version nicht unterstütz)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Absender E-Mail-Adresse ähnelt.
        /// </summary>
        public static string Absender_E_Mail_Adresse {
            get {
                return ResourceManager.GetString("Absender E-Mail-Adresse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Absender von anderem Postfach verwenden ähnelt.
        /// </summary>
        public static string Absender_von_anderem_Postfach_verwenden {
            get {
                return ResourceManager.GetString("Absender von anderem Postfach verwenden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aktionen ähnelt.
        /// </summary>
        public static string Aktionen {
            get {
                return ResourceManager.GetString("Aktionen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Alle Marken, Produktnamen, Firmennamen und Warenzeichen sind Eigentum ihrer jewei ligen Inhaber. ähnelt.
        /// </summary>
        public static string Alle_Marken__Produktnamen__Firmennamen_und_Warenzeichen_sind_Eigentum_ihrer_jewei_ligen_Inhaber_ {
            get {
                return ResourceManager.GetString("Alle Marken, Produktnamen, Firmennamen und Warenzeichen sind Eigentum ihrer jewei lige" +
                        "n Inhaber.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Anmelden mit ähnelt.
        /// </summary>
        public static string Anmelden_mit {
            get {
                return ResourceManager.GetString("Anmelden mit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Auf Updates prüfen ähnelt.
        /// </summary>
        public static string Auf_Updates_prüfen {
            get {
                return ResourceManager.GetString("Auf Updates prüfen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ausloggen ähnelt.
        /// </summary>
        public static string Ausloggen {
            get {
                return ResourceManager.GetString("Ausloggen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Beliebigen Microsoft Account verwenden ähnelt.
        /// </summary>
        public static string Beliebigen_Microsoft_Account_verwenden {
            get {
                return ResourceManager.GetString("Beliebigen Microsoft Account verwenden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzer &apos;{0}&apos; ist angemeldet ähnelt.
        /// </summary>
        public static string Benutzer___0___ist_angemeldet {
            get {
                return ResourceManager.GetString("Benutzer \'{0}\' ist angemeldet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bestätigung ähnelt.
        /// </summary>
        public static string Bestätigung {
            get {
                return ResourceManager.GetString("Bestätigung", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die E-Mail Daten nicht gefunden: &apos;{0}&apos; ähnelt.
        /// </summary>
        public static string E_Mail_Daten_nicht_gefunden____0__ {
            get {
                return ResourceManager.GetString("E-Mail Daten nicht gefunden: \'{0}\'", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die E-Mails, die einen Empfänger enthalten, sofort senden ähnelt.
        /// </summary>
        public static string E_Mails__die_einen_Empfänger_enthalten__sofort_senden {
            get {
                return ResourceManager.GetString("E-Mails, die einen Empfänger enthalten, sofort senden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die E-Mails, die einen Empfänger enthalten, verzögert senden ähnelt.
        /// </summary>
        public static string E_Mails__die_einen_Empfänger_enthalten__verzögert_senden {
            get {
                return ResourceManager.GetString("E-Mails, die einen Empfänger enthalten, verzögert senden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die E-Mails immer zum bearbeiten öffnen (Standard) ähnelt.
        /// </summary>
        public static string E_Mails_immer_zum_bearbeiten_öffnen__Standard_ {
            get {
                return ResourceManager.GetString("E-Mails immer zum bearbeiten öffnen (Standard)", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Einloggen ähnelt.
        /// </summary>
        public static string Einloggen {
            get {
                return ResourceManager.GetString("Einloggen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Einstellungen ähnelt.
        /// </summary>
        public static string Einstellungen {
            get {
                return ResourceManager.GetString("Einstellungen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehler ähnelt.
        /// </summary>
        public static string Fehler {
            get {
                return ResourceManager.GetString("Fehler", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehler bei aktivieren der Lizenz: {0} ähnelt.
        /// </summary>
        public static string Fehler_bei_aktivieren_der_Lizenz___0_ {
            get {
                return ResourceManager.GetString("Fehler bei aktivieren der Lizenz: {0}", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehler beim deaktivieren der Lizenz: {0} ähnelt.
        /// </summary>
        public static string Fehler_beim_deaktivieren_der_Lizenz___0_ {
            get {
                return ResourceManager.GetString("Fehler beim deaktivieren der Lizenz: {0}", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Hilfe ähnelt.
        /// </summary>
        public static string Hilfe {
            get {
                return ResourceManager.GetString("Hilfe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Info ähnelt.
        /// </summary>
        public static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Lizenz wurde deaktivert ähnelt.
        /// </summary>
        public static string Lizenz_wurde_deaktivert {
            get {
                return ResourceManager.GetString("Lizenz wurde deaktivert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Lizenzschlüssel kann hier eingegeben werden ähnelt.
        /// </summary>
        public static string Lizenzschlüssel_kann_hier_eingegeben_werden {
            get {
                return ResourceManager.GetString("Lizenzschlüssel kann hier eingegeben werden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die MAPI for Exchange Online nicht aktiviert. Bitte GUI starten und auf &apos;Produkt aktivieren&apos; klicken. ähnelt.
        /// </summary>
        public static string MAPI_for_Exchange_Online_nicht_aktiviert__Bitte_GUI_starten_und_auf__Produkt_aktivieren__klicken_ {
            get {
                return ResourceManager.GetString("MAPI for Exchange Online nicht aktiviert. Bitte GUI starten und auf \'Produkt aktivieren" +
                        "\' klicken.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die MAPI for ExchangeOnline ähnelt.
        /// </summary>
        public static string MAPI_for_ExchangeOnline {
            get {
                return ResourceManager.GetString("MAPI for ExchangeOnline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die MAPI ist nicht registriert. Klicken Sie hier um die MAPI zu registrieren. ähnelt.
        /// </summary>
        public static string MAPI_ist_nicht_registriert__Klicken_Sie_hier_um_die_MAPI_zu_registrieren_ {
            get {
                return ResourceManager.GetString("MAPI ist nicht registriert. Klicken Sie hier um die MAPI zu registrieren.", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die MAPI ist registriert ähnelt.
        /// </summary>
        public static string MAPI_ist_registriert {
            get {
                return ResourceManager.GetString("MAPI ist registriert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die MAPI kann nicht registriert werden. MAPI Handler ist dem System nicht bekannt. Installieren Sie das Programm neu! ähnelt.
        /// </summary>
        public static string MAPI_kann_nicht_registriert_werden__MAPI_Handler_ist_dem_System_nicht_bekannt__Installieren_Sie_das_Programm_neu_ {
            get {
                return ResourceManager.GetString("MAPI kann nicht registriert werden. MAPI Handler ist dem System nicht bekannt. Installi" +
                        "eren Sie das Programm neu!", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die MAPI registrieren ähnelt.
        /// </summary>
        public static string MAPI_registrieren {
            get {
                return ResourceManager.GetString("MAPI registrieren", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Minuten ähnelt.
        /// </summary>
        public static string Minuten {
            get {
                return ResourceManager.GetString("Minuten", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nach einer bestimmten Zeit ähnelt.
        /// </summary>
        public static string Nach_einer_bestimmten_Zeit {
            get {
                return ResourceManager.GetString("Nach einer bestimmten Zeit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Produkt aktivieren ähnelt.
        /// </summary>
        public static string Produkt_aktivieren {
            get {
                return ResourceManager.GetString("Produkt aktivieren", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Produkt deaktivieren ähnelt.
        /// </summary>
        public static string Produkt_deaktivieren {
            get {
                return ResourceManager.GetString("Produkt deaktivieren", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Produkt ist aktiviert ähnelt.
        /// </summary>
        public static string Produkt_ist_aktiviert {
            get {
                return ResourceManager.GetString("Produkt ist aktiviert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Produkt ist nicht aktivert{0}Klicken Sie auf &apos;Produkt aktivieren&apos; ähnelt.
        /// </summary>
        public static string Produkt_ist_nicht_aktivert_0_Klicken_Sie_auf__Produkt_aktivieren_ {
            get {
                return ResourceManager.GetString("Produkt ist nicht aktivert{0}Klicken Sie auf \'Produkt aktivieren\'", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Produkt ist nicht aktiviert ähnelt.
        /// </summary>
        public static string Produkt_ist_nicht_aktiviert {
            get {
                return ResourceManager.GetString("Produkt ist nicht aktiviert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Readme öffnen ähnelt.
        /// </summary>
        public static string Readme_öffnen {
            get {
                return ResourceManager.GetString("Readme öffnen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Soll die Lizenz deaktivert werden? ähnelt.
        /// </summary>
        public static string Soll_die_Lizenz_deaktivert_werden_ {
            get {
                return ResourceManager.GetString("Soll die Lizenz deaktivert werden?", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Stunden ähnelt.
        /// </summary>
        public static string Stunden {
            get {
                return ResourceManager.GetString("Stunden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ungültige E-Mail-Adresse ähnelt.
        /// </summary>
        public static string Ungültige_E_Mail_Adresse {
            get {
                return ResourceManager.GetString("Ungültige E-Mail-Adresse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Version: {0} ähnelt.
        /// </summary>
        public static string Version___0_ {
            get {
                return ResourceManager.GetString("Version: {0}", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Warnung ähnelt.
        /// </summary>
        public static string Warnung {
            get {
                return ResourceManager.GetString("Warnung", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Windows Account verwenden ähnelt.
        /// </summary>
        public static string Windows_Account_verwenden {
            get {
                return ResourceManager.GetString("Windows Account verwenden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zu einer bestimmten Uhrzeit ähnelt.
        /// </summary>
        public static string Zu_einer_bestimmten_Uhrzeit {
            get {
                return ResourceManager.GetString("Zu einer bestimmten Uhrzeit", resourceCulture);
            }
        }
    }
}
