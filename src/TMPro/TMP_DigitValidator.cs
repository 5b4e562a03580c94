/*
 * Accepts only ASCII digits 0–9, advancing the caret one place; every other character is rejected
 * by returning the null character.
 */
using TMPro;

namespace TMPro
{
    [System.Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        // Custom Integer Validator - Only allows integer values.
        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                pos += 1;

                return ch;
            }

            return (char)0;
        }
    }
}
