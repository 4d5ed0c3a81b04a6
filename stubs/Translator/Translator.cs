// Stand-in for the maker's translator library (brataza.Translator). No translation service can be
// reached here, so each item's text comes back unchanged as its translation.
using System.Collections.Generic;
using System.Linq;
using brataza.Translator.Model;

namespace brataza.Translator
{
    public interface ITranslator
    {
        TranslatedData Translate(RawData raw);
    }

    public static class TranslatorFactory
    {
        public enum Supplier
        {
            Microsoft
        }

        public static ITranslator Create(Supplier supplier)
        {
            return new EchoTranslator();
        }

        private class EchoTranslator : ITranslator
        {
            public TranslatedData Translate(RawData raw)
            {
                var data = new TranslatedData();
                data.AddRange(raw.Items.Select(item => new TranslatedResult
                {
                    Translations = new List<Translation> { new Translation { Text = item.Text } }
                }));
                return data;
            }
        }
    }
}

namespace brataza.Translator.Model
{
    public class RawData
    {
        public List<RawDataItem> Items { get; } = new List<RawDataItem>();
    }

    public class RawDataItem
    {
        /// <summary>
        /// to is the target language; the stand-in does not translate, so it is not kept.
        /// </summary>
        public RawDataItem(string text, string to)
        {
            Text = text;
        }

        public string Text { get; }
    }

    public class TranslatedData : List<TranslatedResult>
    {
    }

    public class TranslatedResult
    {
        public List<Translation> Translations { get; set; }
    }

    public class Translation
    {
        public string Text { get; set; }
    }
}
