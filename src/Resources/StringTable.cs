namespace Resources
{
    internal static class StringTable
    {
        public static string GetCachedString1() { return "ZenreNia"; }
        public static string GetCachedString6() { return "icons"; }
        public static string GetCachedString24() { return "sounds"; }
        public static string GetCachedString29() { return "Segoe UI"; }
        public static string GetCachedString32() { return "Sound"; }
        public static string GetCachedString34() { return "Settings"; }
        public static string GetCachedString45() { return "Web"; }
        public static string GetCachedString49() { return "Dashboards"; }
        public static string GetCachedString54() { return "Status"; }
        public static string GetCachedString57() { return "Community"; }
        public static string GetCachedString60() { return "Routes"; }
        public static string GetCachedString80() { return "ZENRENIA_DATA_DIR"; }
        public static string GetCachedString81() { return "ZenreNia Dashboard"; }
        public static string GetCachedString93() { return "=="; }
        public static string GetCachedString94() { return "="; }
        public static string GetCachedString104() { return "Segoe UI Semibold"; }
        public static string GetCachedString105() { return "HH:mm"; }
        public static string GetCachedString106() { return "LTE"; }
        public static string GetCachedString124() { return "No position"; }
        public static string GetCachedString125() { return "Keine Position"; }
        public static string GetCachedString131() { return "N"; }
        public static string GetCachedString154() { return "0"; }
        public static string GetCachedString155() { return " km"; }
        public static string GetCachedString156() { return "0.0"; }
        public static string GetCachedString157() { return " m"; }
        public static string GetCachedString265() { return "Waiting for position data from the game."; }
        public static string GetCachedString266() { return "Warte auf Positionsdaten aus dem Spiel."; }
        public static string GetCachedString270() { return "The waypoint file is missing or empty."; }
        public static string GetCachedString271() { return "Die Wegpunktdatei fehlt oder ist leer."; }
        public static string GetCachedString272() { return "No waypoints"; }
        public static string GetCachedString273() { return "Keine Wegpunkte"; }
        public static string GetCachedString297() { return "Einstellungen"; }
        public static string GetCachedString298() { return "Ton"; }
        public static string GetCachedString299() { return "OUTPUT"; }
        public static string GetCachedString300() { return "AUSGABE"; }
        public static string GetCachedString301() { return "Volume"; }
        public static string GetCachedString302() { return "Lautstärke"; }
        public static string GetCachedString303() { return "%"; }
        public static string GetCachedString304() { return "test-tone.wav"; }
        public static string GetCachedString305() { return "100"; }
        public static string GetCachedString306() { return "Test sound"; }
        public static string GetCachedString307() { return "Testton"; }
        public static string GetCachedString308() { return "UDP 127.0.0.1:47800"; }
        public static string GetCachedString309() { return "No waypoint is within range."; }
        public static string GetCachedString310() { return "Kein Wegpunkt ist in Reichweite."; }
        public static string GetCachedString311() { return "LIVE"; }
        public static string GetCachedString312() { return "HUD"; }
        public static string GetCachedString313() { return " · "; }
        public static string GetCachedString314() { return " km/h"; }
        public static string GetCachedString315() { return "•"; }
        public static string GetCachedString347() { return "ZenreNia Dashboard"; }
        public static string GetCachedString348() { return "Language"; }
        public static string GetCachedString349() { return "Sprache"; }
        public static string GetCachedString350() { return "Appearance"; }
        public static string GetCachedString351() { return "Darstellung"; }
        public static string GetCachedString352() { return "Dark"; }
        public static string GetCachedString353() { return "Dunkel"; }
        public static string GetCachedString355() { return "Display and window"; }
        public static string GetCachedString356() { return "Anzeige und Fenster"; }
        public static string GetCachedString357() { return "Height"; }
        public static string GetCachedString358() { return "Width"; }
        public static string GetCachedString359() { return "Window size"; }
        public static string GetCachedString360() { return "Fenstergröße"; }
        public static string GetCachedString361() { return "Width"; }
        public static string GetCachedString362() { return "Breite"; }
        public static string GetCachedString363() { return "Height"; }
        public static string GetCachedString364() { return "Höhe"; }
        public static string GetCachedString365() { return "Apply"; }
        public static string GetCachedString366() { return "Übernehmen"; }
        public static string GetCachedString367() { return "−"; }
        public static string GetCachedString368() { return " px"; }
        public static string GetCachedString369() { return "+"; }
        public static string GetCachedString370() { return "Brightness"; }
        public static string GetCachedString371() { return "Helligkeit"; }
        public static string GetCachedString372() { return "Reset pinned apps"; }
        public static string GetCachedString373() { return "Angeheftete Apps zurücksetzen"; }
        public static string GetCachedString374() { return "Current language"; }
        public static string GetCachedString375() { return "Aktuelle Sprache"; }
        public static string GetCachedString376() { return ": "; }
        public static string GetCachedString377() { return "status"; }
        public static string GetCachedString378() { return "community"; }
        public static string GetCachedString379() { return "|"; }
        public static string GetCachedString380() { return "x"; }
        public static string GetCachedString381() { return "BrowserData"; }
        public static string GetCachedString382() { return "license.dat"; }
        public static string GetCachedString383() { return ".tmp"; }
        public static string GetCachedString384() { return ".bak"; }
        public static string GetCachedString385() { return "The stored device id is invalid."; }
        public static string GetCachedString386() { return "x2"; }
        public static string GetCachedString387() { return "ZenreNia.License.State.v1"; }
        public static string GetCachedString390() { return "version"; }
        public static string GetCachedString391() { return "product"; }
        public static string GetCachedString397() { return "zenrenia-dashboard"; }
        public static string GetCachedString402() { return "1.4.3"; }
        public static string GetCachedString449() { return "no-cache"; }
        public static string GetCachedString452() { return "ZenreNia"; }
        public static string GetCachedString453() { return "Enter your license key to activate this device."; }
        public static string GetCachedString454() { return "Geben Sie Ihren Lizenzschlüssel ein, um dieses Gerät zu aktivieren."; }
        public static string GetCachedString455() { return "Consolas"; }
        public static string GetCachedString456() { return "Activate"; }
        public static string GetCachedString457() { return "Aktivieren"; }
        public static string GetCachedString458() { return "Close"; }
        public static string GetCachedString459() { return "Schließen"; }
        public static string GetCachedString460() { return "integrity"; }
        public static string GetCachedString461() { return "The installation could not be verified."; }
        public static string GetCachedString462() { return "Die Installation konnte nicht überprüft werden."; }
        public static string GetCachedString463() { return "Activated. The license lease is valid for {0}:{1:00}:{2:00}."; }
        public static string GetCachedString464() { return "Aktiviert. Die Lizenz ist für {0}:{1:00}:{2:00} gültig."; }
        public static string GetCachedString465() { return "not_activated"; }
        public static string GetCachedString466() { return "renewing"; }
        public static string GetCachedString467() { return "invalid_format"; }
        public static string GetCachedString468() { return "activating"; }
        public static string GetCachedString469() { return "This device is not activated yet. Enter your license key."; }
        public static string GetCachedString470() { return "Dieses Gerät ist noch nicht aktiviert. Geben Sie Ihren Lizenzschlüssel ein."; }
        public static string GetCachedString471() { return "Checking the stored activation…"; }
        public static string GetCachedString472() { return "Die gespeicherte Aktivierung wird geprüft…"; }
        public static string GetCachedString473() { return "The license key format is not valid (example: ABCDE-12345-FGHIJ-67890-KLMNO)."; }
        public static string GetCachedString474() { return "Das Format des Lizenzschlüssels ist ungültig (Beispiel: ABCDE-12345-FGHIJ-67890-KLMNO)."; }
        public static string GetCachedString475() { return "Activating this device…"; }
        public static string GetCachedString476() { return "Dieses Gerät wird aktiviert…"; }
        public static string GetCachedString477() { return "The program files could not be verified. Please reinstall ZenreNia."; }
        public static string GetCachedString478() { return "Die Programmdateien konnten nicht überprüft werden. Bitte installieren Sie ZenreNia neu."; }
        public static string GetCachedString479() { return "integrity.json"; }
        public static string GetCachedString480() { return "integrity.sig"; }
        public static string GetCachedString481() { return "The installation is incomplete: the integrity manifest is missing."; }
        public static string GetCachedString482() { return "Die Installation ist unvollständig: Das Integritätsmanifest fehlt."; }
        public static string GetCachedString483() { return "The integrity manifest has an invalid signature."; }
        public static string GetCachedString484() { return "Das Integritätsmanifest hat eine ungültige Signatur."; }
        public static string GetCachedString485() { return "files"; }
        public static string GetCachedString486() { return "Invalid file entry"; }
        public static string GetCachedString487() { return "path"; }
        public static string GetCachedString488() { return "sha256"; }
        public static string GetCachedString489() { return "A program file has been modified"; }
        public static string GetCachedString490() { return "Eine Programmdatei wurde verändert"; }
        public static string GetCachedString491() { return ": "; }
        public static string GetCachedString492() { return "The installation could not be checked."; }
        public static string GetCachedString493() { return "Die Installation konnte nicht geprüft werden."; }
        public static string GetCachedString494() { return "de"; }
        public static string GetCachedString495() { return "en"; }
        public static string GetCachedString496() { return "language.txt"; }
        public static string GetCachedString497() { return "ZENRENIA_TRANSLATIONS_DIR"; }
        public static string GetCachedString498() { return "translations"; }
        public static string GetCachedString499() { return "de="; }
        public static string GetCachedString500() { return "English"; }
        public static string GetCachedString501() { return "en-US"; }
        public static string GetCachedString502() { return "Deutsch"; }
        public static string GetCachedString503() { return "de-DE"; }
        public static string GetCachedString504() { return "pt-BR"; }
        public static string GetCachedString505() { return "Português (Brasil)"; }
        public static string GetCachedString506() { return "pt-BR.lang"; }
        public static string GetCachedString507() { return "pt-BR"; }
        public static string GetCachedString508() { return "pt-PT"; }
        public static string GetCachedString509() { return "Português (Portugal)"; }
        public static string GetCachedString510() { return "pt-PT.lang"; }
        public static string GetCachedString511() { return "pt-PT"; }
        public static string GetCachedString512() { return "fr"; }
        public static string GetCachedString513() { return "Français"; }
        public static string GetCachedString514() { return "fr-FR"; }
        public static string GetCachedString515() { return "fr.lang"; }
        public static string GetCachedString516() { return "fr"; }
        public static string GetCachedString517() { return "es"; }
        public static string GetCachedString518() { return "Español"; }
        public static string GetCachedString519() { return "es-ES"; }
        public static string GetCachedString520() { return "es.lang"; }
        public static string GetCachedString521() { return "es"; }
        public static string GetCachedString522() { return "it"; }
        public static string GetCachedString523() { return "Italiano"; }
        public static string GetCachedString524() { return "it-IT"; }
        public static string GetCachedString525() { return "it.lang"; }
        public static string GetCachedString526() { return "it"; }
        public static string GetCachedString527() { return "nl"; }
        public static string GetCachedString528() { return "Nederlands"; }
        public static string GetCachedString529() { return "nl-NL"; }
        public static string GetCachedString530() { return "nl.lang"; }
        public static string GetCachedString531() { return "nl"; }
        public static string GetCachedString532() { return "pl"; }
        public static string GetCachedString533() { return "Polski"; }
        public static string GetCachedString534() { return "pl-PL"; }
        public static string GetCachedString535() { return "pl.lang"; }
        public static string GetCachedString536() { return "pl"; }
        public static string GetCachedString537() { return "ru"; }
        public static string GetCachedString538() { return "Русский"; }
        public static string GetCachedString539() { return "ru-RU"; }
        public static string GetCachedString540() { return "ru.lang"; }
        public static string GetCachedString541() { return "ru"; }
        public static string GetCachedString542() { return "tr"; }
        public static string GetCachedString543() { return "Türkçe"; }
        public static string GetCachedString544() { return "tr-TR"; }
        public static string GetCachedString545() { return "tr.lang"; }
        public static string GetCachedString546() { return "tr"; }
        public static string GetCachedString547() { return "sv"; }
        public static string GetCachedString548() { return "Svenska"; }
        public static string GetCachedString549() { return "sv-SE"; }
        public static string GetCachedString550() { return "sv.lang"; }
        public static string GetCachedString551() { return "sv"; }
        public static string GetCachedString552() { return "cs"; }
        public static string GetCachedString553() { return "Čeština"; }
        public static string GetCachedString554() { return "cs-CZ"; }
        public static string GetCachedString555() { return "cs.lang"; }
        public static string GetCachedString556() { return "cs"; }
        public static string GetCachedString557() { return "uk"; }
        public static string GetCachedString558() { return "Українська"; }
        public static string GetCachedString559() { return "uk-UA"; }
        public static string GetCachedString560() { return "uk.lang"; }
        public static string GetCachedString561() { return "uk"; }
        public static string GetCachedString562() { return "el"; }
        public static string GetCachedString563() { return "Ελληνικά"; }
        public static string GetCachedString564() { return "el-GR"; }
        public static string GetCachedString565() { return "el.lang"; }
        public static string GetCachedString566() { return "el"; }
        public static string GetCachedString567() { return "ro"; }
        public static string GetCachedString568() { return "Română"; }
        public static string GetCachedString569() { return "ro-RO"; }
        public static string GetCachedString570() { return "ro.lang"; }
        public static string GetCachedString571() { return "ro"; }
        public static string GetCachedString572() { return "hu"; }
        public static string GetCachedString573() { return "Magyar"; }
        public static string GetCachedString574() { return "hu-HU"; }
        public static string GetCachedString575() { return "hu.lang"; }
        public static string GetCachedString576() { return "hu"; }
        public static string GetCachedString577() { return "da"; }
        public static string GetCachedString578() { return "Dansk"; }
        public static string GetCachedString579() { return "da-DK"; }
        public static string GetCachedString580() { return "da.lang"; }
        public static string GetCachedString581() { return "da"; }
        public static string GetCachedString582() { return "?current="; }
        public static string GetCachedString583() { return "&t="; }
        public static string GetCachedString584() { return "manifest.json"; }
        public static string GetCachedString585() { return "manifest.sig"; }
        public static string GetCachedString586() { return "updates"; }
        public static string GetCachedString587() { return "ZenreNia-Setup-"; }
        public static string GetCachedString588() { return ".exe"; }
        public static string GetCachedString589() { return ".part"; }
        public static string GetCachedString590() { return "/VERYSILENT /NORESTART"; }
        public static string GetCachedString591() { return "ZenreNia-Setup"; }
        public static string GetCachedString592() { return "https://updates.zenrenia.example/dashboard/"; }
        public static string GetCachedString593() { return "schema"; }
        public static string GetCachedString594() { return "url"; }
        public static string GetCachedString595() { return "size"; }
        public static string GetCachedString596() { return "The package size does not match the manifest."; }
        public static string GetCachedString597() { return "The package is larger than announced."; }
        public static string GetCachedString598() { return "The package download is incomplete."; }
        public static string GetCachedString599() { return "The response is too large."; }
        public static string GetCachedString600() { return "GET"; }
        public static string GetCachedString601() { return "*/*"; }
        public static string GetCachedString602() { return "ZenreNia-Updater/1.4.3"; }
        public static string GetCachedString603() { return "Unexpected update server response."; }
        public static string GetCachedString604() { return "updates.zenrenia.example"; }
        public static string GetCachedString605() { return "downloads.zenrenia.example"; }
        public static string GetCachedString606() { return "Invalid version number."; }
        public static string GetCachedString616() { return "document.querySelectorAll('video,audio').forEach(function(m){m.pause();});"; }
        public static string GetCachedString617() { return "A WebView2 profile must not run in private mode."; }
        public static string GetCachedString618() { return "^[A-Z0-9]{5}(-[A-Z0-9]{5}){4}$"; }
    }
}
