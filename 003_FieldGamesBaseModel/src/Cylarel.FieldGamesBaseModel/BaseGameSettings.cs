/*
 * Holds the persistent settings shared by field games and round-trips them as JSON through
 * DataContractJsonSerializer. Every property setter raises a change notification, even when the
 * value is unchanged. LoadFromString parses the string into a fresh instance of the runtime type,
 * then copies its values into this instance through CopyPropertiesFrom, so existing bindings to
 * this object keep working. Derived settings can override CopyPropertiesFrom and Reset to cover
 * their own members.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Cylarel.FieldGamesBaseModel
{
  /// <summary>
  /// Настройки игры
  /// </summary>
  [DataContract]
  public class BaseGameSettings : ViewModelBase
  {
    #region Fields

    /// <summary>
    /// A new instance starts with 10, the same value Reset restores.
    /// </summary>
    private int bestResultsCount = 10;
    private int numberOfApplicationRuns;
    /// <summary>
    /// False for a new instance, though Reset turns it on.
    /// </summary>
    private bool playSound;
    private bool showScreenControls;
    private bool isRated;
    private bool rateMeDialogHasBeenShown;
    private int lastRunWhenRateMeDialogHasBeenShown;

    #endregion

    #region Properties
    
    /// <summary>
    /// Количество лучших результатов
    /// </summary>
    [DataMember]
    public int BestResultsCount
    {
      get
      {
        return bestResultsCount;
      }

      set
      {
        bestResultsCount = value;
        OnPropertyChanged(() => BestResultsCount);
      }
    }

    [DataMember]
    public bool IsRated
    {
      get { return isRated; }
      set
      {
        isRated = value;
        OnPropertyChanged(() => IsRated);
      }
    }

    [DataMember]
    public bool IsRateMeDialogHasBeenShown
    {
      get
      {
        return rateMeDialogHasBeenShown;
      }
      set
      {
        rateMeDialogHasBeenShown = value;
        OnPropertyChanged(() => IsRateMeDialogHasBeenShown);
      }
    }

    [DataMember]
    public int LastRunWhenRateMeDialogHasBeenShown
    {
      get
      {
        return lastRunWhenRateMeDialogHasBeenShown;
      }
      set
      {
        lastRunWhenRateMeDialogHasBeenShown = value;
        OnPropertyChanged(() => LastRunWhenRateMeDialogHasBeenShown);
      }
    }

    /// <summary>
    /// Количество запусков приложения
    /// </summary>
    [DataMember]
    public int NumberOfApplicationRuns
    {
      get { return numberOfApplicationRuns; }
      set
      {
        numberOfApplicationRuns = value;
        OnPropertyChanged(() => NumberOfApplicationRuns);
      }
    }

    [DataMember]
    public bool PlaySound
    {
      get { return playSound; }
      set
      {
        playSound = value;
        OnPropertyChanged(() => PlaySound);
      }
    }

    [DataMember]
    public bool ShowScreenControls
    {
      get { return showScreenControls; }
      set
      {
        showScreenControls = value;
        OnPropertyChanged(() => ShowScreenControls);
      }
    }

    #endregion

    /// <summary>
    /// Загрузка настроек из строки
    /// </summary>
    /// <param name="storeString">Строка, где записаны настройки</param>
    public void LoadFromString(string storeString)
    {
      // GetType() makes the serializer use the derived type, so its extra data members are read
      // too and the string must describe that type.
      var serializer = new DataContractJsonSerializer(GetType());
      var data = Encoding.UTF8.GetBytes(storeString);

      MemoryStream stream = new MemoryStream(data);
      // A result that is not a BaseGameSettings leaves this object unchanged; malformed JSON makes
      // ReadObject throw, and nothing here catches it.
      BaseGameSettings newSettings = serializer.ReadObject(stream) as BaseGameSettings;
      if (newSettings != null)
      {
        CopyPropertiesFrom(newSettings);
      }
    }

    /// <summary>
    /// Сброс настроек
    /// </summary>
    public virtual void Reset()
    {
      // Reset touches only these three values; run count and rating flags are kept.
      BestResultsCount = 10;
      PlaySound = true;
      ShowScreenControls = false;
    }

    /// <summary>
    /// Получение строки с сериализованными данными
    /// </summary>
    /// <returns>Строка с сериализованными данными</returns>
    public string ToStoreString()
    {
      // Stays null if serialization throws, so callers get null instead of an exception.
      string result = null;
      MemoryStream stream = new MemoryStream();

      // Uses the runtime type, matching LoadFromString, so derived members are written.
      DataContractJsonSerializer serializer = new DataContractJsonSerializer(GetType());

      try
      {
        serializer.WriteObject(stream, this);
        var data = stream.ToArray();
        stream.Dispose();
        result = Encoding.UTF8.GetString(data,
          0, data.Length);
      }
      catch (Exception)
      {
      }

      return result;
    }

    /// <summary>
    /// Assigns through the properties, so each copied value raises its own change notification.
    /// </summary>
    protected virtual void CopyPropertiesFrom(BaseGameSettings settings)
    {
      BestResultsCount = settings.BestResultsCount;
      PlaySound = settings.PlaySound;
      ShowScreenControls = settings.ShowScreenControls;
      IsRated = settings.IsRated;
      IsRateMeDialogHasBeenShown = settings.IsRateMeDialogHasBeenShown;
      NumberOfApplicationRuns = settings.NumberOfApplicationRuns;
      LastRunWhenRateMeDialogHasBeenShown = settings.LastRunWhenRateMeDialogHasBeenShown;
    }
  }
}
