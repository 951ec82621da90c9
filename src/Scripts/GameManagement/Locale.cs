/// <summary>
/// Define the languages supported
/// </summary>
public enum LocaleIndex {
    /// <summary>
    /// The index runs from EN at 0 to ZH_HANT at 6. This order differs from GameLanguage.
    /// </summary>
    EN, //US English
    DE, //Deutsch: 德文
    FR, //French: 法文
    JA, //Japanese: 日本
    KO, //Korean 韓文
    ZH_HANS, //Simplified Chinese 简体中文
    ZH_HANT //Traditional Chinese 繁體中文
}
