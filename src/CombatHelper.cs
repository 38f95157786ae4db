/*
 * Parses skill script text into key/value dictionaries and finds a battle effect by name and
 * target. GetExpressionValues reads space-separated tokens with optional quoted values,
 * GetShortExpressionValues reads a comma and colon format, and FindEffect scans a list.
 */
using System;
using System.Collections.Generic;
using InfiniteCave.GameData;

namespace InfiniteCave
{
    public class CombatHelper
    {
        /// <summary>
        /// Splits on spaces outside quotes. A bare token maps to an empty value, and a quoted value
        /// maps to the token before it. For "a b='hi' c" the result is a→"", b→"hi", c→"". Spaces
        /// inside quotes stay in the value, and a repeated key makes Dictionary.Add throw.
        /// </summary>
        public static Dictionary<string, string> GetExpressionValues(string script)
        {
            var scriptValues = new Dictionary<string, string>();

            bool hasString = false;
            int flagPoint = 0;
            string stringKey = "";
            for (int i = 0; i < script.Length; i++)
            {
                switch (script[i])
                {
                    case ' ':
                        if (!hasString)
                        {
                            scriptValues.Add(script.Substring(flagPoint, i - flagPoint), "");
                            flagPoint = i + 1;
                        }
                        break;
                    case '\'':
                        if (hasString)
                        {
                            hasString = false;
                            scriptValues.Add(stringKey, script.Substring(flagPoint, i - flagPoint));
                            // Steps over the character that follows the closing quote, taken to be
                            // a separator.
                            i++;
                            flagPoint = i + 1; //We automatically skip past the space
                        }
                        else
                        {
                            hasString = true;
                            // The character right before the opening quote, such as '=' in b='hi',
                            // is left out of the key.
                            stringKey = script.Substring(flagPoint, i - flagPoint - 1);
                            flagPoint = i + 1; //+1 to skip past ' symbol
                        }
                        break;
                }
            }

            // Adds the last bare token, which has no trailing space to end it.
            if (flagPoint < script.Length)
                scriptValues.Add(script.Substring(flagPoint), "");

            return scriptValues;
        }

        /// <summary>
        /// "a:1,b" gives a→"1" and b→"". Text after a second colon is dropped, and null or empty
        /// input gives an empty dictionary.
        /// </summary>
        public static Dictionary<String, String> GetShortExpressionValues(string expression)
        {
            var scriptValues = new Dictionary<String, String>();

            if (string.IsNullOrEmpty(expression))
                return scriptValues;

            var multiExpression = expression.Split(',');
            foreach (var exp in multiExpression)
            {
                var values = exp.Split(':');

                if (values.Length == 1)
                    scriptValues.Add(exp, "");
                else
                    scriptValues.Add(values[0], values[1]);
            }

            return scriptValues;
        }

        public static BattleEffect FindEffect(List<BattleEffect> battleEffects, string name, Combatant target)
        {
            foreach (var be in battleEffects)
            {
                // Casting to object forces reference equality, so only the same Combatant instance
                // matches. The first match is returned, else null.
                if ((object)be.MainTarget == (object)target && be.Name == name)
                    return be;
            }
            return null;
        }

    }
}
