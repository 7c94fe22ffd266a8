/*
 * Holds one skill's data and turns it into display text: a name with a Roman level suffix, and
 * descriptions whose {0}-{2} placeholders are filled from per-level parameter lines. Each entry of
 * parameters is one level's line. GetParamValue pulls the n-th number after an '=' from that line.
 * The description methods multiply it by description_coef, _coef_2 or _coef_3 and round to a whole
 * number before formatting. The tree and level texts clamp the requested level into the parameter
 * range, while the dialog text always uses the first line. Every description passes through
 * GalvaroTextTool.CheckNumericValues.
 */
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Server.Game;
using GameCore.Tools;
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.Common.Game.Skills
{
    [System.Serializable]
    public class SkillData
    {
        public int id;

        public string name;
        public bool isActive;

        public string description_tree;
        public string description_dialog;
        public string description_level;

        public float description_coef = 1f;
        public float description_coef_2;
        public float description_coef_3;

        /// <summary>
        /// One parameter line per level, with index 0 for level 1; SkillFactory also picks a line
        /// by level.
        /// </summary>
        public string[] parameters = new string[3];
        public string effectname = string.Empty;

        public string GetNameWithLevel(int level)
        {
            string newName = name;
            // Levels 1-5 get Roman suffixes, e.g. 3 gives "-III"; anything above 5 gets "-X", and
            // 0 or less returns the bare name.
            if (level > 0)
            {
                switch (level)
                {
                    case 1:
                        newName = name + "-I";
                        break;
                    case 2:
                        newName = name + "-II";
                        break;
                    case 3:
                        newName = name + "-III";
                        break;
                    case 4:
                        newName = name + "-IV";
                        break;
                    case 5:
                        newName = name + "-V";
                        break;
                    default:
                        newName = name + "-X";
                        break;
                }
            }
            return newName;
        }

        public string GetNameWithLevelAndActiveState(int level)
        {
            // Uppercases the levelled name, then appends the active or passive tag chosen by
            // isActive.
            string newName = GetNameWithLevel(level).ToUpper();
            if (isActive)
            {
                newName += " (акт.)";
            }
            else
            {
                newName += " (пас.)";
            }
            return newName;
        }

        public string GetDescriptionForTree(int level)
        {
            //{0}, {1}, {2}
            if (level < 1) level = 1;
            // Clamps the level to 1..parameters.Length, then makes it 0-based; with three lines,
            // level 0 reads index 0 and level 7 reads index 2.
            if (level > parameters.Length) level = parameters.Length;
            level -= 1;
            string str = string.Empty;
            // The highest placeholder present decides how many values are passed: {2} means three,
            // {1} means two, otherwise one. Example: the line "a=4" with description_coef 25 gives
            // round(4*25) = 100 as {0}.
            if (description_tree.IndexOf("{2}") >= 0)
            {
                str = string.Format(description_tree, Mathf.RoundToInt(GetParamValue(parameters[level]) * description_coef), Mathf.RoundToInt(GetParamValue(parameters[level], 2) * description_coef_2), Mathf.RoundToInt(GetParamValue(parameters[level], 3) * description_coef_3));    
            }
            else if (description_tree.IndexOf("{1}") >= 0)
            {
                str = string.Format(description_tree, Mathf.RoundToInt(GetParamValue(parameters[level]) * description_coef), Mathf.RoundToInt(GetParamValue(parameters[level], 2)* description_coef_2));
            }
            else
            {
                str = string.Format(description_tree, Mathf.RoundToInt(GetParamValue(parameters[level]) * description_coef));
            }       
            str = GalvaroTextTool.CheckNumericValues(str);
            return str;
        }

        public string GetDescriptionDialog()
        {
            // The dialog text always describes the first parameter line.
            var level = 0;
            // Starts as the raw text, so a dialog text with no placeholder is returned without
            // string.Format.
            string str = description_dialog;
            if (description_dialog.IndexOf("{2}") >= 0)
            {
                str = string.Format(description_dialog, Mathf.RoundToInt(GetParamValue(parameters[level]) * description_coef), Mathf.RoundToInt(GetParamValue(parameters[level], 2) * description_coef_2), Mathf.RoundToInt(GetParamValue(parameters[level], 3) * description_coef_3));
            }
            else if (description_dialog.IndexOf("{1}") >= 0)
            {
                str = string.Format(description_dialog, Mathf.RoundToInt(GetParamValue(parameters[level]) * description_coef), Mathf.RoundToInt(GetParamValue(parameters[level], 2) * description_coef_2));
            }
            else if (description_dialog.IndexOf("{0}") >= 0)
            {
                str = string.Format(description_dialog, Mathf.RoundToInt(GetParamValue(parameters[level]) * description_coef));
            }
            return GalvaroTextTool.CheckNumericValues(str);
        }

        public string GetDescriptionForLevel(int level)
        {
            if (level < 1) level = 1;
            if (level > parameters.Length) level = parameters.Length;
            level -= 1;
            string str = string.Empty;
            if (description_level.IndexOf("{2}") >= 0)
            {
                str = string.Format(description_level, Mathf.RoundToInt(GetParamValue(parameters[level]) * description_coef), Mathf.RoundToInt(GetParamValue(parameters[level], 2) * description_coef_2), Mathf.RoundToInt(GetParamValue(parameters[level], 3) * description_coef_3));
            }
            else if (description_level.IndexOf("{1}") >= 0)
            {
                str = string.Format(description_level, Mathf.RoundToInt(GetParamValue(parameters[level]) * description_coef), Mathf.RoundToInt(GetParamValue(parameters[level], 2) * description_coef_2));
            }
            else
            {
                str = string.Format(description_level, Mathf.RoundToInt(GetParamValue(parameters[level]) * description_coef));
            }
            return GalvaroTextTool.CheckNumericValues(str);
        }

        public float GetParamValue(string paramLine, int numberOfParam = 1)
        {
            string result = string.Empty;
            bool minus = false;
            int startIndex = 0;
            // Advances to the numberOfParam-th '=' in the line; if there are fewer, it stops just
            // past the last one found. Example: "a=5;b=-2.5" with 2 stops at the second '='.
            for(;paramLine.IndexOf("=", startIndex)>=0;startIndex++)
            {
                startIndex = paramLine.IndexOf("=", startIndex);
                if (numberOfParam <= 1 || startIndex == -1) break;
                numberOfParam--;
            }

            // Scans forward, skipping '=', noting any '-', collecting digits and dots, and
            // stopping at the first other character; for the example above it collects "2.5" with
            // minus set, giving -2.5.
            for (int i = startIndex; i < paramLine.Length; i++)
            {
                if (paramLine[i] == '=') continue;
                if (paramLine[i] == '-'){
                    minus = true;continue;}
                if (char.IsDigit(paramLine[i]) || paramLine[i] == '.')
                {
                    result += paramLine[i];
                    continue;
                }
                break;
            }
            // No digits found, as with an empty line, yields 0; a run with two dots such as
            // "1.2.3" makes float.Parse throw a FormatException.
            if (string.IsNullOrEmpty(result)) return 0f;
            // Invariant culture keeps '.' as the decimal separator whatever the device locale.
            if(minus) return -float.Parse(result, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture);
            return float.Parse(result, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
   
}
