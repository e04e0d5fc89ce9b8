namespace Characters.Animals
{
    /// <summary>
    /// Translation keys of the enclosure names that the animal window shows as the type of the
    /// animal.
    /// </summary>
    public static class TranslationData
    {
        public const string KeyElephantEnclosure = "elephant_enclosure";
        public const string KeyBearEnclosure = "bear_enclosure";
        public const string KeyCamelEnclosure = "camel_enclosure";
        public const string KeyLamaEnclosure = "lama_enclosure";
        public const string KeyLionEnclosure = "lion_enclosure";
        public const string KeyMonkeyEnclosure = "monkey_enclosure";
        public const string KeyTigerEnclosure = "tiger_enclosure";
        public const string KeyZebraEnclosure = "zebra_enclosure";
        public const string KeyPonyEnclosure = "pony_enclosure";
        public const string KeyHorseEnclosure = "horse_enclosure";
        public const string KeyWhiteTigerEnclosure = "whitetiger_enclosure";
        public const string KeyGiraffeEnclosure = "giraffe_enclosure";
    }
}
