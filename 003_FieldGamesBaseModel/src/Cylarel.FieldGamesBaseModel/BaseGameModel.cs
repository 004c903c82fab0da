/*
 * Keeps score for a field game: a table of best results, two result bars comparing the current
 * score with the leader, and the game-over flow. SetupResultBars rescales the current bar against
 * the champion's value. UpdateResultBarsState swaps the bar states once the current score passes
 * the leader. ProcessBestResult ends a game: it decides whether the score earns a place in the
 * table and asks for a name through RequestUserName when someone listens. ContinueWithGameOver
 * then stores the result and raises GameOver, either at once or by setting a flag for later.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Cylarel.FieldGamesBaseModel
{
  /// <summary>
  /// Основа для разработки игры с полем
  /// </summary>
  public abstract class BaseGameModel : ViewModelBase, IDisposable
  {
    #region Fields

    /// <summary>
    /// Mutable backing list behind Results; UpdateResultsCollection is the only place that replaces
    /// it, so the change handler and the read-only wrapper always sit on the same instance.
    /// </summary>
    private ResultCollection results;
    /// <summary>
    /// Starts null and is read for BestResultsCount when a game ends, so it must be assigned before
    /// ProcessBestResult runs.
    /// </summary>
    private BaseGameSettings settings;

    #endregion

    /// <summary>
    /// Инициализация модели данных игры
    /// </summary>
    protected BaseGameModel()
    {
      // Begins with an empty table, so Results exists and results can be cleared or added to
      // before any load.
      UpdateResultsCollection(new ResultCollection());
    }

    /// <summary>
    /// Инициализация объекта из строки 
    /// </summary>
    /// <param name="storeString">Строка, из которой производится загрузка объекта</param>
    public abstract void FromStoreString(string storeString);

    /// <summary>
    /// Сериализация представления игры в строку
    /// </summary>
    /// <returns>Строка, в которой сохранены сериализованные данные</returns>
    public abstract string ToStoreString();

    /// <summary>
    /// Имя файла текущей игры
    /// </summary>
    public string CurrentGameFileName { get; set; } = "currentGame.dat";

    /// <summary>
    /// Имя файла сохраненной игры
    /// </summary>
    public string GameFileName { get; set; } = "storedGame.dat";

    /// <summary>
    /// Наибольший результат
    /// </summary>
    public ResultBarModel ChampionBar { get; } = new ResultBarModel()
    {
      Max = 100,
      State = ResultBarState.Champion,
      Value = 100
    };
    /// <summary>
    /// Текущий результат
    /// </summary>
    public ResultBarModel PretenderBar { get; } = new ResultBarModel()
    {
      Max = 100,
      State = ResultBarState.Pretender,
      Value = 0
    };

    /// <summary>
    /// Имя файла результатов
    /// </summary>
    public string ResultsFileName { get; set; } = "results.dat";

    /// <summary>
    /// ContinueWithGameOver is attached to the args' Continue event, so when a listener exists the
    /// game over finishes only after that event fires.
    /// </summary>
    public event EventHandler<RequestUserNameEventArgs> RequestUserName;

    #region Properties

    /// <summary>
    /// Результаты игры
    /// </summary>
    public ReadOnlyObservableCollection<Result> Results { get; private set; }

    /// <summary>
    /// Настройки игры
    /// </summary>
    public BaseGameSettings Settings
    {
      get { return settings; }

      set
      {
        settings = value;
        // No equality check: assigning the same object again still notifies the derived game.
        OnSettingsChanged();
      }
    }

    protected bool DoesDeferredGameOverShouldBeRaised { get; set; }
    /// <summary>
    /// When true, ContinueWithGameOver only sets DoesDeferredGameOverShouldBeRaised instead of
    /// raising GameOver, leaving that to a later call such as RaiseGameOverEvent.
    /// </summary>
    protected bool UseDeferredGameOverEvent { get; set; }

    #endregion

    /// <summary>
    /// Событие окончания игры
    /// </summary>
    public event EventHandler GameOver;

    protected abstract void OnSettingsChanged();

    public void ClearResults()
    {
      results.Clear();
    }

    public virtual void Dispose()
    {
      results.CollectionChanged -= Results_CollectionChanged;
    }

    public void LoadResults(string serializedResults)
    {
      // Replaces the whole table rather than merging; the property change is raised by hand
      // because swapping collections fires no CollectionChanged.
      var newResults = ResultCollection.FromStoreString(serializedResults);
      UpdateResultsCollection(newResults);
      OnPropertyChanged(() => Results);
    }

    public string SaveResults()
    {
      return results.ToStoreString();
    }
    
    protected void ProcessBestResult()
    {
      // Finds any stored score strictly below the current one: with scores 50, 30, 20 and a
      // current 25 the 20 matches, while a current 20 matches nothing.
      var changedResult = results.Where(res => res.Score < PretenderBar.Value)
        .FirstOrDefault();
      // A score qualifies when the table is not full or it beats a stored score; with a limit of
      // 10 and 7 entries even 0 qualifies.
      if (results.Count < settings.BestResultsCount || changedResult != null)
      {
        if (RequestUserName != null)
        {
          var args = new RequestUserNameEventArgs();
          args.Continue += ContinueWithGameOver;

          RequestUserName(this, args);
        }
        else
        {
          // Without a listener the game still ends, but Entered is false so nothing is stored.
          ContinueWithGameOver(this, new RequestUserNameEventArgs { Entered = false });
        }
      }
      else
      {
        ContinueWithGameOver(this, new RequestUserNameEventArgs
        { Entered = false });
      }
    }

    protected void RaiseGameOverEvent()
    {
      GameOver?.Invoke(this, EventArgs.Empty);
    }

    protected void SetupResultBars()
    {
      // The current bar is scaled to the champion's score, so its fill shows progress toward the
      // leader.
      PretenderBar.Max = ChampionBar.Value;
      PretenderBar.Value = 0;
      PretenderBar.State = ResultBarState.Pretender;
      ChampionBar.State = ResultBarState.Champion;
    }

    protected void UpdateChampionBar()
    {
      if (results.Count > 0)
      {
        // Max uses Result's own ordering, so the leader is whatever that comparison ranks highest.
        var leadingResult = results.Max();
        ChampionBar.UserName = leadingResult.Name;
        ChampionBar.Max = leadingResult.Score;
        ChampionBar.Value = leadingResult.Score;
      }
      else
      {
        ResetChampionBarToDefaultState();
      }
    }

    protected abstract void ResetChampionBarToDefaultState();

    protected void UpdateResultBarsState()
    {
      // Фиксируем, что соискатель стал чемпионом, а чемпион превратился в прохиндея
      if (PretenderBar.Value > ChampionBar.Value)
      {
        PretenderBar.State = ResultBarState.Winner;
        ChampionBar.State = ResultBarState.Looser;
        // Raising the champion's Max leaves the old leader partly filled; champion 80 against a
        // new 100 gives Max 100 and an 80% bar.
        ChampionBar.Max = PretenderBar.Value;
      }
      else
      {
        PretenderBar.State = ResultBarState.Pretender;
        ChampionBar.State = ResultBarState.Champion;
      }
    }

    private void ContinueWithGameOver(object sender, RequestUserNameEventArgs e)
    {
      // Unsubscribes first so a second Continue on the same args cannot store the result twice.
      e.Continue -= ContinueWithGameOver;

      if (e.Entered)
      {
        // Only an exactly full table drops its lowest entry before adding, so the count stays at
        // BestResultsCount.
        if (results.Count == settings.BestResultsCount)
        {
          var worstResult = results.Min();
          results.Remove(worstResult);
        }
        var result = new Result
        {
          Name = e.UserName,
          Score = PretenderBar.Value
        };
        results.Add(result);

        // The new result may now be the highest, so the champion bar is recomputed from the table.
        UpdateChampionBar();

        PretenderBar.UserName = result.Name;
      }

      if (!UseDeferredGameOverEvent)
      {
        GameOver?.Invoke(this, EventArgs.Empty);
      }
      else
      {
        DoesDeferredGameOverShouldBeRaised = true;
      }
    }

    private void Results_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      // Every add, remove or clear is reported as a change of the whole Results property.
      OnPropertyChanged(() => Results);
    }

    private void UpdateResultsCollection(ResultCollection newCollection)
    {
      // Unhooks and drops the old wrapper first, so the old collection's events no longer reach
      // this model.
      if (results != null)
      {
        results.CollectionChanged -= Results_CollectionChanged;
        Results = null;
      }

      results = newCollection;
      // A null collection leaves Results null.
      if (results != null)
      {
        results.CollectionChanged += Results_CollectionChanged;
        Results = new ReadOnlyObservableCollection<Result>(results);
      }
    }

  }
}
