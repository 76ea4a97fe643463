/*
 * Builds random lowercase letter strings and space-separated sentences made of them.
 */
using System;
using System.Text;

namespace Tallerel.Cryptography {
    public class Randomizer : Random {
        public string RandomSentence(int words) {
            return RandomSentence(words, 1, 10);
        }
        public string RandomSentence(int words, int maxWordLength) {
            return RandomSentence(words, 1, maxWordLength);
        }
        /// <summary>
        /// Each word length comes from a new Random whose seed is the clock ticks, divided again on
        /// each word by one plus the previous length (the word count at first). Next excludes
        /// maxWordLength, so lengths run from minWordLength to maxWordLength - 1.
        /// </summary>
        public string RandomSentence(int words, int minWordLength, int maxWordLength) {
            var seed = (int)DateTime.Now.Ticks;
            var sentenceBuilder = new StringBuilder();
            var sentenceSeed = words;

            for (var i = 0; i < words; i++) {
                seed /= 1 + sentenceSeed;
                sentenceSeed = new Random(seed).Next(minWordLength, maxWordLength);

                sentenceBuilder.Append(" " + RandomString(sentenceSeed));
            }
            return sentenceBuilder.ToString().TrimStart(' ');
        }
        public string RandomString(int size) {
            var builder = new StringBuilder();
            for (var i = 0; i < size; i++)
            {
                // NextDouble is below 1, so the code is 65 to 90, A to Z, lowered at the end.
                var ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                builder.Append(ch);
            }

            return builder.ToString().ToLower();
        }
        private static Random random = new Random((int)DateTime.Now.Ticks);
    }
}
