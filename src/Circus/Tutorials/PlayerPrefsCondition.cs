/*
 * Condition that compares a per-player PlayerPrefs value against ExpectedValue, and can also write
 * that value. The key is ValueName, an underscore and the player ID, so ValueName "Score" for
 * player 7 reads "Score_7". VariableType picks float, int or string access, and Type picks the
 * comparison. Numbers are read from the inspector strings with float.Parse or int.Parse, which use
 * the current culture.
 */
using System;
using UnityEngine;
#pragma warning disable 168
#pragma warning disable 219

namespace Circus.Tutorials
{
  internal class PlayerPrefsCondition : TutorialCondition
  {
    public string ValueName;
    public string ExpectedValue;
    public PlayerPrefsCondition.ConditionType Type;
    public PlayerPrefsCondition.PlayerPrefType VariableType;
    /// <summary>
    /// Used when the key is missing, and parsed as a number on every Float or Int check even when
    /// the key exists.
    /// </summary>
    public string DefaultValue = string.Empty;

    /// <summary>
    /// Stores ExpectedValue under the player key, so a later Equal check on the same key passes;
    /// PlayerPrefs.Save is not called here.
    /// </summary>
    public void SetCondition()
    {
      // Same key format as CheckCondition, so both always address the same entry.
      string key = this.ValueName + "_" + (object) GameManager.Player.ID;
      switch (this.VariableType)
      {
        case PlayerPrefsCondition.PlayerPrefType.Float:
          PlayerPrefs.SetFloat(key, float.Parse(this.ExpectedValue));
          break;
        case PlayerPrefsCondition.PlayerPrefType.String:
          PlayerPrefs.SetString(key, this.ExpectedValue);
          break;
        case PlayerPrefsCondition.PlayerPrefType.Int:
          PlayerPrefs.SetInt(key, int.Parse(this.ExpectedValue));
          break;
      }
    }

    internal override bool CheckCondition()
    {
      string key = this.ValueName + "_" + (object) GameManager.Player.ID;
      switch (this.Type)
      {
        case PlayerPrefsCondition.ConditionType.LessThen:
          switch (this.VariableType)
          {
            case PlayerPrefsCondition.PlayerPrefType.Float:
              // Strings support only Equal; every ordering comparison throws
              // NotSupportedException.
              return PlayerPrefs.GetFloat(key, float.Parse(this.DefaultValue)) < float.Parse(this.ExpectedValue);
            case PlayerPrefsCondition.PlayerPrefType.String:
              throw new NotSupportedException();
            case PlayerPrefsCondition.PlayerPrefType.Int:
              return PlayerPrefs.GetInt(key, int.Parse(this.DefaultValue)) < int.Parse(this.ExpectedValue);
          }
          // An unlisted VariableType falls out of the inner switch and ends up returning false.
          break;
        case PlayerPrefsCondition.ConditionType.MoreThen:
          switch (this.VariableType)
          {
            case PlayerPrefsCondition.PlayerPrefType.Float:
              return PlayerPrefs.GetFloat(key, float.Parse(this.DefaultValue)) > float.Parse(this.ExpectedValue);
            case PlayerPrefsCondition.PlayerPrefType.String:
              throw new NotSupportedException();
            case PlayerPrefsCondition.PlayerPrefType.Int:
              return PlayerPrefs.GetInt(key, int.Parse(this.DefaultValue)) > int.Parse(this.ExpectedValue);
          }
          break;
        case PlayerPrefsCondition.ConditionType.Equal:
          switch (this.VariableType)
          {
            case PlayerPrefsCondition.PlayerPrefType.Float:
              // float.Epsilon is the smallest positive float, so this in effect needs an exact
              // match: a stored 1.5 against "1.5" gives a difference of 0 and passes.
              return Math.Abs(PlayerPrefs.GetFloat(key, float.Parse(this.DefaultValue)) - float.Parse(this.ExpectedValue)) < float.Epsilon;
            case PlayerPrefsCondition.PlayerPrefType.String:
              // Plain ordinal string equality, with DefaultValue standing in for a missing key.
              return string.Equals(this.ExpectedValue, PlayerPrefs.GetString(key, this.DefaultValue));
            case PlayerPrefsCondition.PlayerPrefType.Int:
              return PlayerPrefs.GetInt(key, int.Parse(this.DefaultValue)) == int.Parse(this.ExpectedValue);
          }
          break;
        case PlayerPrefsCondition.ConditionType.LessEqual:
          switch (this.VariableType)
          {
            case PlayerPrefsCondition.PlayerPrefType.Float:
              return PlayerPrefs.GetFloat(key, float.Parse(this.DefaultValue)) <= float.Parse(this.ExpectedValue);
            case PlayerPrefsCondition.PlayerPrefType.String:
              throw new NotSupportedException();
            case PlayerPrefsCondition.PlayerPrefType.Int:
              return PlayerPrefs.GetInt(key, int.Parse(this.DefaultValue)) <= int.Parse(this.ExpectedValue);
          }
          break;
        case PlayerPrefsCondition.ConditionType.MoreEqual:
          switch (this.VariableType)
          {
            case PlayerPrefsCondition.PlayerPrefType.Float:
              // A missing key falls back to DefaultValue, as in the other comparisons.
              return PlayerPrefs.GetFloat(key, float.Parse(this.DefaultValue)) >= float.Parse(this.ExpectedValue);
            case PlayerPrefsCondition.PlayerPrefType.String:
              throw new NotSupportedException();
            case PlayerPrefsCondition.PlayerPrefType.Int:
              return PlayerPrefs.GetInt(key, int.Parse(this.DefaultValue)) >= int.Parse(this.ExpectedValue);
          }
          break;
        default:
          // An unlisted comparison type throws rather than returning false.
          throw new ArgumentOutOfRangeException();
      }
      return false;
    }

    public enum ConditionType
    {
      LessThen,
      MoreThen,
      Equal,
      LessEqual,
      MoreEqual,
    }

    public enum PlayerPrefType
    {
      Float,
      String,
      Int,
    }
  }
}
