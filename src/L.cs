/*
 * Supplies translated interface text and locale-aware formatting for durations, reset times and
 * token counts, all driven by one process-wide current language. Set and SetSilent change that
 * language, accepting only codes that Languages.IsSupported approves and falling back to English
 * otherwise; only Set raises LanguageChanged. T looks a key up in the nested Tables dictionary,
 * and its formatting overload fills placeholders using Culture. Humanize, FormatResetPoint and
 * FormatTokens build on T and Culture, so their output follows whatever language is current at the
 * moment they are called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ClaudeWidget;

/// <summary>
/// Static, so the language and the event are shared by the whole process; nothing here locks, so
/// reads and writes of Current from different threads are not coordinated.
/// </summary>
public static class L
{
    /// <summary>
    /// Language codes are the outer keys of Tables, and lookups there are case-sensitive, so these
    /// constants must match those keys exactly.
    /// </summary>
    public const string Ru = "ru";
    /// <summary>
    /// English is both the default language and the last-resort table for T, so the English table
    /// has to hold every key the interface asks for.
    /// </summary>
    public const string En = "en";

    /// <summary>
    /// Starts as English and afterwards only changes through Set or SetSilent, which store either a
    /// code Languages.IsSupported accepted or En. A supported code need not have a table here; in
    /// that case T quietly serves English text.
    /// </summary>
    public static string Current { get; private set; } = En;

    /// <summary>
    /// Raised synchronously on the thread that called Set, and only when the stored language really
    /// changed; SetSilent never raises it.
    /// </summary>
    public static event Action? LanguageChanged;

    /// <summary>
    /// A new CultureInfo is built on every read, so callers that format several values in a row,
    /// like FormatResetPoint, should read it once and reuse it.
    /// </summary>
    public static CultureInfo Culture
    {
        get
        {
            // The bare catch covers both an unusable culture name and any exception from
            // Languages.Get, so a bad entry degrades to invariant formatting, with period decimals
            // and English day names, instead of breaking every formatted string.
            try { return new CultureInfo(Languages.Get(Current).Culture); }
            catch { return CultureInfo.InvariantCulture; }
        }
    }

    /// <summary>
    /// Public switch used when listeners should react. An unsupported or unknown code is replaced
    /// by English rather than rejected, so Set("xx") behaves exactly like Set(En).
    /// </summary>
    public static void Set(string lang)
    {
        string next = Languages.IsSupported(lang) ? lang : En;
        // Comparing after normalisation means a repeated choice, or two unsupported codes in a
        // row, both resolving to English, does not raise the event a second time.
        if (next == Current)
        {
            return;
        }
        // The value is stored before the event fires, so handlers that call T or read Culture
        // already see the new language.
        Current = next;
        // Handlers run one after another on this call; an exception in one propagates to the
        // caller of Set, after Current has already changed.
        LanguageChanged?.Invoke();
    }

    /// <summary>
    /// Same normalisation as Set but without notification, so anything already showing text keeps
    /// the old wording until it redraws on its own.
    /// </summary>
    public static void SetSilent(string lang)
    {
        Current = Languages.IsSupported(lang) ? lang : En;
    }

    /// <summary>
    /// Resolves text in three steps: the current language's table, then the English table, then the
    /// key itself. For example, on Russian "app.title" is missing from the Russian table and comes
    /// from English, and an unknown key such as "foo" is returned as "foo", so a missing entry
    /// shows up as raw key text instead of an exception.
    /// </summary>
    public static string T(string key)
    {
        // TryGetValue on the outer dictionary matters because Current can be a supported code that
        // has no table here.
        if (Tables.TryGetValue(Current, out var table) && table.TryGetValue(key, out var value))
        {
            return value;
        }

        // Indexing Tables[En] directly is fine because the English table is always present in the
        // initializer below.
        return Tables[En].TryGetValue(key, out var fallback) ? fallback : key;
    }

    /// <summary>
    /// Formats the resolved template with Culture, so numeric arguments get the current language's
    /// separators. Placeholders are positional: "time.hourMin" needs two arguments, and passing one
    /// makes string.Format throw.
    /// </summary>
    public static string T(string key, params object[] args)
    {
        // On any formatting failure, for instance a template referencing {1} with only one
        // argument, the unformatted template is returned, braces included, rather than throwing
        // into UI code.
        try { return string.Format(Culture, T(key), args); }
        catch { return T(key); }
    }

    /// <summary>Compact remaining-time phrasing in the active language.</summary>
    public static string Humanize(TimeSpan span)
    {
        // Zero and negative spans, meaning the reset moment has passed or is exactly now, share
        // the "reset.now" text instead of showing a negative duration.
        if (span.TotalSeconds <= 0)
        {
            return T("reset.now");
        }
        // Below one hour the value is whole minutes. Math.Round defaults to banker's rounding, so
        // 12.5 minutes gives 12 and 13.5 gives 14, and Math.Max turns anything under half a
        // minute, such as 20 seconds, into "1 min" rather than "0 min".
        if (span.TotalMinutes < 60)
        {
            return T("time.min", Math.Max(1, (int)Math.Round(span.TotalMinutes)));
        }
        // Between one and twenty-four hours the text shows hours plus the minutes component, with
        // seconds simply dropped.
        if (span.TotalHours < 24)
        {
            // Truncated, not rounded: 3 h 59 min 50 s gives h = 3.
            int h = (int)span.TotalHours;
            // TimeSpan.Minutes is the 0–59 minutes part, not a total. For 3 h 5 min 40 s this is
            // 5, giving "3 h 5 min" in English.
            int m = span.Minutes;
            // A whole-hour remainder uses the shorter template, so 2 h 0 min 30 s reads "2 h"
            // rather than "2 h 0 min".
            return m == 0 ? T("time.hour", h) : T("time.hourMin", h, m);
        }
        // From twenty-four hours up only days are shown, rounded with banker's rounding: 36 hours
        // is 1.5 days and gives 2, while 60 hours is 2.5 days and also gives 2.
        return T("time.day", (int)Math.Round(span.TotalDays));
    }

    /// <summary>"Thu 14:05" style reset timestamp using the active locale.</summary>
    public static string FormatResetPoint(DateTime local)
    {
        // Read once so the day name and the clock use the same CultureInfo instance.
        var culture = Culture;
        // DayOfWeek counts from Sunday as 0, the same order as AbbreviatedDayNames, so a Thursday
        // selects index 4 and gives "Thu" in English.
        string day = culture.DateTimeFormat.AbbreviatedDayNames[(int)local.DayOfWeek];
        // Only English gets the 12-hour clock with the AM/PM designator, so 14:05 reads "2:05 PM";
        // every other language uses the 24-hour "HH:mm", giving "14:05".
        string clock = Current == En ? local.ToString("h:mm tt", culture) : local.ToString("HH:mm", culture);
        // Joined with a single space in the same order in every language, so Thursday 14:05 gives
        // "Thu 2:05 PM" in English.
        return day + " " + clock;
    }

    /// <summary>
    /// Abbreviates a count with M or K suffixes, using the current culture's decimal separator, so
    /// languages with a comma decimal show "1,5K" where English shows "1.5K".
    /// </summary>
    public static string FormatTokens(long tokens)
    {
        // Millions keep up to two decimals with trailing zeros dropped: 1,234,567 gives "1.23M"
        // and 2,000,000 gives "2M".
        if (tokens >= 1_000_000)
        {
            return (tokens / 1_000_000.0).ToString("0.##", Culture) + "M";
        }
        // Thousands keep at most one decimal: 1,500 gives "1.5K", 12,040 gives "12K" and 1,000
        // gives "1K".
        if (tokens >= 1000)
        {
            return (tokens / 1000.0).ToString("0.#", Culture) + "K";
        }
        // Values below 1000, including zero and negatives, are printed unabbreviated with the
        // culture's number formatting.
        return tokens.ToString(Culture);
    }

    /// <summary>
    /// Outer keys are language codes, inner keys are message ids; both use the default
    /// case-sensitive string comparison. Only the English table holds "app.title" and "footer", so
    /// every other language gets those from the English fallback in T. Translations must keep the
    /// {0} and {1} placeholders of the English text because T(key, args) fills them by position.
    /// </summary>
    static readonly Dictionary<string, Dictionary<string, string>> Tables = new()
    {
        [En] = new()
        {
            ["app.title"] = "Claude Widget by Jalleren",
            ["footer"] = "powered by Jalleren TEAM",

            ["lang.title"] = "Select language",
            ["lang.subtitle"] = "You can change it later in settings",
            ["lang.continue"] = "Continue",
            ["connect.title"] = "Connect to Claude",
            ["connect.searching"] = "Looking for Claude Code data…",
            ["connect.ok"] = "Connected",
            ["connect.okHint"] = "Usage data found on this machine",
            ["connect.fail"] = "Claude Code not found",
            ["connect.failHint"] = "Run Claude Code at least once so it records usage data",
            ["connect.retry"] = "Search again",
            ["connect.start"] = "Open widget",
            ["connect.account"] = "Account",
            ["connect.source"] = "Source",
            ["connect.sourceLocal"] = "Claude Code (local)",
            ["connect.sourceApi"] = "claude.ai API",
            ["connect.sourceNone"] = "no data",

            ["stats.plan"] = "Plan",
            ["stats.context"] = "Context window",
            ["stats.limits"] = "Plan usage limits",
            ["stats.5h"] = "5-hour limit",
            ["stats.week"] = "Weekly · all models",
            ["stats.weekScoped"] = "Weekly · {0}",
            ["stats.tokens"] = "Tokens",
            ["stats.tokensUsed"] = "used",
            ["stats.tokensTotal"] = "total",
            ["stats.tokensLeft"] = "left",
            ["stats.noData"] = "No data",
            ["stats.updated"] = "updated {0}",
            ["stats.estimate"] = "estimated from current usage",
            ["stats.sampled"] = "sampled at {0}",
            ["stats.stale"] = "data is stale",
            ["reset.in"] = "Resets in {0}",
            ["reset.at"] = "Resets {0}",
            ["reset.now"] = "Resetting now",
            ["reset.done"] = "Window reset",

            ["time.min"] = "{0} min",
            ["time.hour"] = "{0} h",
            ["time.hourMin"] = "{0} h {1} min",
            ["time.day"] = "{0} d",

            ["settings.title"] = "Settings",
            ["settings.lang"] = "Language:",
            ["settings.bg"] = "Background:",
            ["settings.opacity"] = "Opacity:",
            ["settings.tray"] = "Collapse to mini widget",
            ["settings.topmost"] = "Always on top",
            ["settings.logout"] = "Reset connection",
            ["settings.refresh"] = "Refresh now",
            ["bg.dark"] = "Dark",
            ["bg.graphite"] = "Graphite",
            ["bg.black"] = "Black",
            ["mini.tooltip"] = "Double-click to expand, drag to move",
            ["settings.mini"] = "Mini widget shows:",
            ["settings.miniReset"] = "Reset time",
            ["stats.nextUpdate"] = "next update in {0} s",
            ["settings.privacy"] = "Privacy policy",
            ["privacy.title"] = "Privacy Policy",
            ["privacy.site"] = "Open on the website",
            ["privacy.close"] = "Close",
            ["privacy.unavailable"] = "The policy text is unavailable. Open it on the website.",
            ["settings.theme"] = "Theme:",
            ["settings.refreshEvery"] = "Refresh every:",
            ["theme.default"] = "Standard",
            ["theme.jalleren"] = "JALLEREN",
            ["bg.night"] = "Night",
            ["bg.deep"] = "Deep",
            ["time.sec"] = "{0} s",
            ["tray.show"] = "Show widget",
            ["tray.exit"] = "Exit",
        },

        [Ru] = new()
        {
            ["lang.title"] = "Выберите язык",
            ["lang.subtitle"] = "Язык можно поменять позже в настройках",
            ["lang.continue"] = "Продолжить",
            ["connect.title"] = "Подключение к Claude",
            ["connect.searching"] = "Ищем данные Claude Code…",
            ["connect.ok"] = "Подключено",
            ["connect.okHint"] = "Данные об использовании найдены на этом компьютере",
            ["connect.fail"] = "Claude Code не найден",
            ["connect.failHint"] = "Запустите Claude Code хотя бы один раз, чтобы он записал данные",
            ["connect.retry"] = "Повторить поиск",
            ["connect.start"] = "Открыть виджет",
            ["connect.account"] = "Аккаунт",
            ["connect.source"] = "Источник",
            ["connect.sourceLocal"] = "Claude Code (локально)",
            ["connect.sourceApi"] = "claude.ai API",
            ["connect.sourceNone"] = "нет данных",

            ["stats.plan"] = "Тариф",
            ["stats.context"] = "Контекстное окно",
            ["stats.limits"] = "Лимиты плана",
            ["stats.5h"] = "5-часовой лимит",
            ["stats.week"] = "Недельный · все модели",
            ["stats.weekScoped"] = "Недельный · {0}",
            ["stats.tokens"] = "Токены",
            ["stats.tokensUsed"] = "использовано",
            ["stats.tokensTotal"] = "всего",
            ["stats.tokensLeft"] = "осталось",
            ["stats.noData"] = "Нет данных",
            ["stats.updated"] = "обновлено {0}",
            ["stats.estimate"] = "оценка по текущей нагрузке",
            ["stats.sampled"] = "данные от {0}",
            ["stats.stale"] = "данные устарели",
            ["reset.in"] = "Сброс через {0}",
            ["reset.at"] = "Сброс {0}",
            ["reset.now"] = "Сброс вот-вот",
            ["reset.done"] = "Окно сброшено",

            ["time.min"] = "{0} мин",
            ["time.hour"] = "{0} ч",
            ["time.hourMin"] = "{0} ч {1} мин",
            ["time.day"] = "{0} д",

            ["settings.title"] = "Настройки",
            ["settings.lang"] = "Язык:",
            ["settings.bg"] = "Фон:",
            ["settings.opacity"] = "Прозрачность:",
            ["settings.tray"] = "Сворачивать в мини-виджет",
            ["settings.topmost"] = "Поверх всех окон",
            ["settings.logout"] = "Сбросить подключение",
            ["settings.refresh"] = "Обновить сейчас",
            ["bg.dark"] = "Тёмный",
            ["bg.graphite"] = "Графит",
            ["bg.black"] = "Чёрный",
            ["mini.tooltip"] = "Двойной клик — развернуть, перетаскивание — переместить",
            ["settings.mini"] = "Мини-виджет показывает:",
            ["settings.miniReset"] = "Время сброса",
            ["stats.nextUpdate"] = "обновление через {0} с",
            ["settings.privacy"] = "Политика конфиденциальности",
            ["privacy.title"] = "Политика конфиденциальности",
            ["privacy.site"] = "Открыть на сайте",
            ["privacy.close"] = "Закрыть",
            ["privacy.unavailable"] = "Текст политики недоступен. Откройте его на сайте.",
            ["settings.theme"] = "Тема:",
            ["settings.refreshEvery"] = "Обновлять каждые:",
            ["theme.default"] = "Обычная",
            ["theme.jalleren"] = "JALLEREN",
            ["bg.night"] = "Ночной",
            ["bg.deep"] = "Глубокий",
            ["time.sec"] = "{0} с",
            ["tray.show"] = "Показать виджет",
            ["tray.exit"] = "Выход",
        },

        ["es"] = new()
        {
            ["lang.title"] = "Selecciona el idioma",
            ["lang.subtitle"] = "Puedes cambiarlo después en los ajustes",
            ["lang.continue"] = "Continuar",
            ["connect.title"] = "Conectar con Claude",
            ["connect.searching"] = "Buscando datos de Claude Code…",
            ["connect.ok"] = "Conectado",
            ["connect.okHint"] = "Datos de uso encontrados en este equipo",
            ["connect.fail"] = "Claude Code no encontrado",
            ["connect.failHint"] = "Ejecuta Claude Code al menos una vez para que registre los datos",
            ["connect.retry"] = "Buscar de nuevo",
            ["connect.start"] = "Abrir widget",
            ["connect.account"] = "Cuenta",
            ["connect.source"] = "Origen",
            ["connect.sourceLocal"] = "Claude Code (local)",
            ["connect.sourceApi"] = "API de claude.ai",
            ["connect.sourceNone"] = "sin datos",

            ["stats.plan"] = "Plan",
            ["stats.context"] = "Ventana de contexto",
            ["stats.limits"] = "Límites del plan",
            ["stats.5h"] = "Límite de 5 horas",
            ["stats.week"] = "Semanal · todos los modelos",
            ["stats.weekScoped"] = "Semanal · {0}",
            ["stats.tokens"] = "Tokens",
            ["stats.tokensUsed"] = "usados",
            ["stats.tokensTotal"] = "total",
            ["stats.tokensLeft"] = "restantes",
            ["stats.noData"] = "Sin datos",
            ["stats.updated"] = "actualizado {0}",
            ["stats.estimate"] = "estimación según el uso actual",
            ["stats.sampled"] = "datos de {0}",
            ["stats.stale"] = "datos desactualizados",
            ["reset.in"] = "Se reinicia en {0}",
            ["reset.at"] = "Se reinicia {0}",
            ["reset.now"] = "Reiniciando ahora",
            ["reset.done"] = "Ventana reiniciada",

            ["time.min"] = "{0} min",
            ["time.hour"] = "{0} h",
            ["time.hourMin"] = "{0} h {1} min",
            ["time.day"] = "{0} d",

            ["settings.title"] = "Ajustes",
            ["settings.lang"] = "Idioma:",
            ["settings.bg"] = "Fondo:",
            ["settings.opacity"] = "Opacidad:",
            ["settings.tray"] = "Contraer a widget mini",
            ["settings.topmost"] = "Siempre visible",
            ["settings.logout"] = "Restablecer conexión",
            ["settings.refresh"] = "Actualizar ahora",
            ["bg.dark"] = "Oscuro",
            ["bg.graphite"] = "Grafito",
            ["bg.black"] = "Negro",
            ["mini.tooltip"] = "Doble clic para ampliar, arrastra para mover",
            ["settings.mini"] = "El widget mini muestra:",
            ["settings.miniReset"] = "Hora de reinicio",
            ["stats.nextUpdate"] = "próxima actualización en {0} s",
            ["settings.privacy"] = "Política de privacidad",
            ["privacy.title"] = "Política de privacidad",
            ["privacy.site"] = "Abrir en el sitio web",
            ["privacy.close"] = "Cerrar",
            ["privacy.unavailable"] = "El texto de la política no está disponible. Ábrelo en el sitio web.",
            ["settings.theme"] = "Tema:",
            ["settings.refreshEvery"] = "Actualizar cada:",
            ["theme.default"] = "Estándar",
            ["theme.jalleren"] = "JALLEREN",
            ["bg.night"] = "Noche",
            ["bg.deep"] = "Profundo",
            ["time.sec"] = "{0} s",
            ["tray.show"] = "Mostrar widget",
            ["tray.exit"] = "Salir",
        },

        ["de"] = new()
        {
            ["lang.title"] = "Sprache wählen",
            ["lang.subtitle"] = "Du kannst sie später in den Einstellungen ändern",
            ["lang.continue"] = "Weiter",
            ["connect.title"] = "Mit Claude verbinden",
            ["connect.searching"] = "Suche nach Claude-Code-Daten…",
            ["connect.ok"] = "Verbunden",
            ["connect.okHint"] = "Nutzungsdaten auf diesem Rechner gefunden",
            ["connect.fail"] = "Claude Code nicht gefunden",
            ["connect.failHint"] = "Starte Claude Code einmal, damit Nutzungsdaten entstehen",
            ["connect.retry"] = "Erneut suchen",
            ["connect.start"] = "Widget öffnen",
            ["connect.account"] = "Konto",
            ["connect.source"] = "Quelle",
            ["connect.sourceLocal"] = "Claude Code (lokal)",
            ["connect.sourceApi"] = "claude.ai API",
            ["connect.sourceNone"] = "keine Daten",

            ["stats.plan"] = "Tarif",
            ["stats.context"] = "Kontextfenster",
            ["stats.limits"] = "Tariflimits",
            ["stats.5h"] = "5-Stunden-Limit",
            ["stats.week"] = "Wöchentlich · alle Modelle",
            ["stats.weekScoped"] = "Wöchentlich · {0}",
            ["stats.tokens"] = "Tokens",
            ["stats.tokensUsed"] = "verbraucht",
            ["stats.tokensTotal"] = "gesamt",
            ["stats.tokensLeft"] = "übrig",
            ["stats.noData"] = "Keine Daten",
            ["stats.updated"] = "aktualisiert {0}",
            ["stats.estimate"] = "Schätzung nach aktueller Nutzung",
            ["stats.sampled"] = "Daten von {0}",
            ["stats.stale"] = "Daten veraltet",
            ["reset.in"] = "Zurücksetzung in {0}",
            ["reset.at"] = "Zurücksetzung {0}",
            ["reset.now"] = "Wird zurückgesetzt",
            ["reset.done"] = "Fenster zurückgesetzt",

            ["time.min"] = "{0} Min",
            ["time.hour"] = "{0} Std",
            ["time.hourMin"] = "{0} Std {1} Min",
            ["time.day"] = "{0} T",

            ["settings.title"] = "Einstellungen",
            ["settings.lang"] = "Sprache:",
            ["settings.bg"] = "Hintergrund:",
            ["settings.opacity"] = "Transparenz:",
            ["settings.tray"] = "Auf Mini-Widget verkleinern",
            ["settings.topmost"] = "Immer im Vordergrund",
            ["settings.logout"] = "Verbindung zurücksetzen",
            ["settings.refresh"] = "Jetzt aktualisieren",
            ["bg.dark"] = "Dunkel",
            ["bg.graphite"] = "Graphit",
            ["bg.black"] = "Schwarz",
            ["mini.tooltip"] = "Doppelklick zum Öffnen, ziehen zum Verschieben",
            ["settings.mini"] = "Mini-Widget zeigt:",
            ["settings.miniReset"] = "Zeit der Zurücksetzung",
            ["stats.nextUpdate"] = "nächste Aktualisierung in {0} s",
            ["settings.privacy"] = "Datenschutzerklärung",
            ["privacy.title"] = "Datenschutzerklärung",
            ["privacy.site"] = "Auf der Website öffnen",
            ["privacy.close"] = "Schließen",
            ["privacy.unavailable"] = "Der Text ist nicht verfügbar. Öffne ihn auf der Website.",
            ["settings.theme"] = "Design:",
            ["settings.refreshEvery"] = "Aktualisieren alle:",
            ["theme.default"] = "Standard",
            ["theme.jalleren"] = "JALLEREN",
            ["bg.night"] = "Nacht",
            ["bg.deep"] = "Tief",
            ["time.sec"] = "{0} Sek",
            ["tray.show"] = "Widget anzeigen",
            ["tray.exit"] = "Beenden",
        },

        ["fr"] = new()
        {
            ["lang.title"] = "Choisir la langue",
            ["lang.subtitle"] = "Modifiable plus tard dans les réglages",
            ["lang.continue"] = "Continuer",
            ["connect.title"] = "Connexion à Claude",
            ["connect.searching"] = "Recherche des données Claude Code…",
            ["connect.ok"] = "Connecté",
            ["connect.okHint"] = "Données d'utilisation trouvées sur cet ordinateur",
            ["connect.fail"] = "Claude Code introuvable",
            ["connect.failHint"] = "Lancez Claude Code au moins une fois pour générer les données",
            ["connect.retry"] = "Relancer la recherche",
            ["connect.start"] = "Ouvrir le widget",
            ["connect.account"] = "Compte",
            ["connect.source"] = "Source",
            ["connect.sourceLocal"] = "Claude Code (local)",
            ["connect.sourceApi"] = "API claude.ai",
            ["connect.sourceNone"] = "aucune donnée",

            ["stats.plan"] = "Forfait",
            ["stats.context"] = "Fenêtre de contexte",
            ["stats.limits"] = "Limites du forfait",
            ["stats.5h"] = "Limite sur 5 heures",
            ["stats.week"] = "Hebdo · tous les modèles",
            ["stats.weekScoped"] = "Hebdo · {0}",
            ["stats.tokens"] = "Jetons",
            ["stats.tokensUsed"] = "utilisés",
            ["stats.tokensTotal"] = "total",
            ["stats.tokensLeft"] = "restants",
            ["stats.noData"] = "Aucune donnée",
            ["stats.updated"] = "mis à jour {0}",
            ["stats.estimate"] = "estimation d'après l'usage actuel",
            ["stats.sampled"] = "données de {0}",
            ["stats.stale"] = "données obsolètes",
            ["reset.in"] = "Réinitialisation dans {0}",
            ["reset.at"] = "Réinitialisation {0}",
            ["reset.now"] = "Réinitialisation imminente",
            ["reset.done"] = "Fenêtre réinitialisée",

            ["time.min"] = "{0} min",
            ["time.hour"] = "{0} h",
            ["time.hourMin"] = "{0} h {1} min",
            ["time.day"] = "{0} j",

            ["settings.title"] = "Réglages",
            ["settings.lang"] = "Langue :",
            ["settings.bg"] = "Fond :",
            ["settings.opacity"] = "Opacité :",
            ["settings.tray"] = "Réduire en mini-widget",
            ["settings.topmost"] = "Toujours au premier plan",
            ["settings.logout"] = "Réinitialiser la connexion",
            ["settings.refresh"] = "Actualiser",
            ["bg.dark"] = "Sombre",
            ["bg.graphite"] = "Graphite",
            ["bg.black"] = "Noir",
            ["mini.tooltip"] = "Double-cliquer pour agrandir, glisser pour déplacer",
            ["settings.mini"] = "Le mini-widget affiche :",
            ["settings.miniReset"] = "Heure de réinitialisation",
            ["stats.nextUpdate"] = "prochaine mise à jour dans {0} s",
            ["settings.privacy"] = "Politique de confidentialité",
            ["privacy.title"] = "Politique de confidentialité",
            ["privacy.site"] = "Ouvrir sur le site",
            ["privacy.close"] = "Fermer",
            ["privacy.unavailable"] = "Le texte est indisponible. Ouvrez-le sur le site.",
            ["settings.theme"] = "Thème :",
            ["settings.refreshEvery"] = "Actualiser toutes les :",
            ["theme.default"] = "Standard",
            ["theme.jalleren"] = "JALLEREN",
            ["bg.night"] = "Nuit",
            ["bg.deep"] = "Profond",
            ["time.sec"] = "{0} s",
            ["tray.show"] = "Afficher le widget",
            ["tray.exit"] = "Quitter",
        },

        ["pt"] = new()
        {
            ["lang.title"] = "Escolha o idioma",
            ["lang.subtitle"] = "Você pode mudar depois nas configurações",
            ["lang.continue"] = "Continuar",
            ["connect.title"] = "Conectar ao Claude",
            ["connect.searching"] = "Procurando dados do Claude Code…",
            ["connect.ok"] = "Conectado",
            ["connect.okHint"] = "Dados de uso encontrados neste computador",
            ["connect.fail"] = "Claude Code não encontrado",
            ["connect.failHint"] = "Execute o Claude Code ao menos uma vez para gerar os dados",
            ["connect.retry"] = "Procurar novamente",
            ["connect.start"] = "Abrir widget",
            ["connect.account"] = "Conta",
            ["connect.source"] = "Origem",
            ["connect.sourceLocal"] = "Claude Code (local)",
            ["connect.sourceApi"] = "API do claude.ai",
            ["connect.sourceNone"] = "sem dados",

            ["stats.plan"] = "Plano",
            ["stats.context"] = "Janela de contexto",
            ["stats.limits"] = "Limites do plano",
            ["stats.5h"] = "Limite de 5 horas",
            ["stats.week"] = "Semanal · todos os modelos",
            ["stats.weekScoped"] = "Semanal · {0}",
            ["stats.tokens"] = "Tokens",
            ["stats.tokensUsed"] = "usados",
            ["stats.tokensTotal"] = "total",
            ["stats.tokensLeft"] = "restantes",
            ["stats.noData"] = "Sem dados",
            ["stats.updated"] = "atualizado {0}",
            ["stats.estimate"] = "estimativa pelo uso atual",
            ["stats.sampled"] = "dados de {0}",
            ["stats.stale"] = "dados desatualizados",
            ["reset.in"] = "Reinicia em {0}",
            ["reset.at"] = "Reinicia {0}",
            ["reset.now"] = "Reiniciando agora",
            ["reset.done"] = "Janela reiniciada",

            ["time.min"] = "{0} min",
            ["time.hour"] = "{0} h",
            ["time.hourMin"] = "{0} h {1} min",
            ["time.day"] = "{0} d",

            ["settings.title"] = "Configurações",
            ["settings.lang"] = "Idioma:",
            ["settings.bg"] = "Fundo:",
            ["settings.opacity"] = "Opacidade:",
            ["settings.tray"] = "Recolher para mini widget",
            ["settings.topmost"] = "Sempre visível",
            ["settings.logout"] = "Redefinir conexão",
            ["settings.refresh"] = "Atualizar agora",
            ["bg.dark"] = "Escuro",
            ["bg.graphite"] = "Grafite",
            ["bg.black"] = "Preto",
            ["mini.tooltip"] = "Clique duplo para expandir, arraste para mover",
            ["settings.mini"] = "O mini widget mostra:",
            ["settings.miniReset"] = "Hora do reinício",
            ["stats.nextUpdate"] = "próxima atualização em {0} s",
            ["settings.privacy"] = "Política de privacidade",
            ["privacy.title"] = "Política de privacidade",
            ["privacy.site"] = "Abrir no site",
            ["privacy.close"] = "Fechar",
            ["privacy.unavailable"] = "O texto não está disponível. Abra-o no site.",
            ["settings.theme"] = "Tema:",
            ["settings.refreshEvery"] = "Atualizar a cada:",
            ["theme.default"] = "Padrão",
            ["theme.jalleren"] = "JALLEREN",
            ["bg.night"] = "Noite",
            ["bg.deep"] = "Profundo",
            ["time.sec"] = "{0} s",
            ["tray.show"] = "Mostrar widget",
            ["tray.exit"] = "Sair",
        },

        ["uk"] = new()
        {
            ["lang.title"] = "Оберіть мову",
            ["lang.subtitle"] = "Мову можна змінити пізніше в налаштуваннях",
            ["lang.continue"] = "Продовжити",
            ["connect.title"] = "Підключення до Claude",
            ["connect.searching"] = "Шукаємо дані Claude Code…",
            ["connect.ok"] = "Підключено",
            ["connect.okHint"] = "Дані про використання знайдено на цьому комп'ютері",
            ["connect.fail"] = "Claude Code не знайдено",
            ["connect.failHint"] = "Запустіть Claude Code хоча б раз, щоб він записав дані",
            ["connect.retry"] = "Шукати ще раз",
            ["connect.start"] = "Відкрити віджет",
            ["connect.account"] = "Обліковий запис",
            ["connect.source"] = "Джерело",
            ["connect.sourceLocal"] = "Claude Code (локально)",
            ["connect.sourceApi"] = "claude.ai API",
            ["connect.sourceNone"] = "немає даних",

            ["stats.plan"] = "Тариф",
            ["stats.context"] = "Контекстне вікно",
            ["stats.limits"] = "Ліміти плану",
            ["stats.5h"] = "5-годинний ліміт",
            ["stats.week"] = "Тижневий · усі моделі",
            ["stats.weekScoped"] = "Тижневий · {0}",
            ["stats.tokens"] = "Токени",
            ["stats.tokensUsed"] = "використано",
            ["stats.tokensTotal"] = "усього",
            ["stats.tokensLeft"] = "залишилось",
            ["stats.noData"] = "Немає даних",
            ["stats.updated"] = "оновлено {0}",
            ["stats.estimate"] = "оцінка за поточним навантаженням",
            ["stats.sampled"] = "дані від {0}",
            ["stats.stale"] = "дані застаріли",
            ["reset.in"] = "Скидання через {0}",
            ["reset.at"] = "Скидання {0}",
            ["reset.now"] = "Скидання ось-ось",
            ["reset.done"] = "Вікно скинуто",

            ["time.min"] = "{0} хв",
            ["time.hour"] = "{0} год",
            ["time.hourMin"] = "{0} год {1} хв",
            ["time.day"] = "{0} дн",

            ["settings.title"] = "Налаштування",
            ["settings.lang"] = "Мова:",
            ["settings.bg"] = "Фон:",
            ["settings.opacity"] = "Прозорість:",
            ["settings.tray"] = "Згортати в міні-віджет",
            ["settings.topmost"] = "Поверх усіх вікон",
            ["settings.logout"] = "Скинути підключення",
            ["settings.refresh"] = "Оновити зараз",
            ["bg.dark"] = "Темний",
            ["bg.graphite"] = "Графіт",
            ["bg.black"] = "Чорний",
            ["mini.tooltip"] = "Подвійний клік — розгорнути, перетягування — перемістити",
            ["settings.mini"] = "Міні-віджет показує:",
            ["settings.miniReset"] = "Час скидання",
            ["stats.nextUpdate"] = "оновлення через {0} с",
            ["settings.privacy"] = "Політика конфіденційності",
            ["privacy.title"] = "Політика конфіденційності",
            ["privacy.site"] = "Відкрити на сайті",
            ["privacy.close"] = "Закрити",
            ["privacy.unavailable"] = "Текст політики недоступний. Відкрийте його на сайті.",
            ["settings.theme"] = "Тема:",
            ["settings.refreshEvery"] = "Оновлювати кожні:",
            ["theme.default"] = "Звичайна",
            ["theme.jalleren"] = "JALLEREN",
            ["bg.night"] = "Нічний",
            ["bg.deep"] = "Глибокий",
            ["time.sec"] = "{0} с",
            ["tray.show"] = "Показати віджет",
            ["tray.exit"] = "Вихід",
        },

        ["zh"] = new()
        {
            ["lang.title"] = "选择语言",
            ["lang.subtitle"] = "稍后可在设置中更改",
            ["lang.continue"] = "继续",
            ["connect.title"] = "连接到 Claude",
            ["connect.searching"] = "正在查找 Claude Code 数据…",
            ["connect.ok"] = "已连接",
            ["connect.okHint"] = "已在本机找到用量数据",
            ["connect.fail"] = "未找到 Claude Code",
            ["connect.failHint"] = "请先运行一次 Claude Code，以便生成用量数据",
            ["connect.retry"] = "重新查找",
            ["connect.start"] = "打开小组件",
            ["connect.account"] = "账户",
            ["connect.source"] = "来源",
            ["connect.sourceLocal"] = "Claude Code（本地）",
            ["connect.sourceApi"] = "claude.ai API",
            ["connect.sourceNone"] = "无数据",

            ["stats.plan"] = "套餐",
            ["stats.context"] = "上下文窗口",
            ["stats.limits"] = "套餐用量限制",
            ["stats.5h"] = "5 小时限额",
            ["stats.week"] = "每周 · 全部模型",
            ["stats.weekScoped"] = "每周 · {0}",
            ["stats.tokens"] = "令牌",
            ["stats.tokensUsed"] = "已用",
            ["stats.tokensTotal"] = "总量",
            ["stats.tokensLeft"] = "剩余",
            ["stats.noData"] = "无数据",
            ["stats.updated"] = "更新于 {0}",
            ["stats.estimate"] = "按当前用量估算",
            ["stats.sampled"] = "数据采集于 {0}",
            ["stats.stale"] = "数据已过期",
            ["reset.in"] = "{0}后重置",
            ["reset.at"] = "{0} 重置",
            ["reset.now"] = "即将重置",
            ["reset.done"] = "窗口已重置",

            ["time.min"] = "{0} 分钟",
            ["time.hour"] = "{0} 小时",
            ["time.hourMin"] = "{0} 小时 {1} 分钟",
            ["time.day"] = "{0} 天",

            ["settings.title"] = "设置",
            ["settings.lang"] = "语言：",
            ["settings.bg"] = "背景：",
            ["settings.opacity"] = "不透明度：",
            ["settings.tray"] = "收起为迷你组件",
            ["settings.topmost"] = "始终置顶",
            ["settings.logout"] = "重置连接",
            ["settings.refresh"] = "立即刷新",
            ["bg.dark"] = "深色",
            ["bg.graphite"] = "石墨色",
            ["bg.black"] = "纯黑",
            ["mini.tooltip"] = "双击展开，拖动移动",
            ["settings.mini"] = "迷你组件显示：",
            ["settings.miniReset"] = "重置时间",
            ["stats.nextUpdate"] = "{0} 秒后更新",
            ["settings.privacy"] = "隐私政策",
            ["privacy.title"] = "隐私政策",
            ["privacy.site"] = "在网站上打开",
            ["privacy.close"] = "关闭",
            ["privacy.unavailable"] = "政策文本不可用，请在网站上查看。",
            ["settings.theme"] = "主题：",
            ["settings.refreshEvery"] = "刷新间隔：",
            ["theme.default"] = "标准",
            ["theme.jalleren"] = "JALLEREN",
            ["bg.night"] = "夜色",
            ["bg.deep"] = "深邃",
            ["time.sec"] = "{0} 秒",
            ["tray.show"] = "显示小组件",
            ["tray.exit"] = "退出",
        },
    };
}
