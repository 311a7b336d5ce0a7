/*
 * Holds the shared state of a daily quest and routes progress by Id to the static CompleteQuest
 * and WillQuestProgress helpers: 1 CristalBreakQuest, 2 PvpQuest, 3 DragonPowerQuest, 4
 * PlayedQuest, 5 VictoryQuest. GetRandom builds one fresh instance of each kind and picks one at
 * random, skipping excluded ones. CloneAsLong makes a longer variant that keeps the same Id, so
 * the routing still reaches the right helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class DailyQuest
{
    public int Id;
    public int MaxSteps;
    public int CurrentSteps;
    public DateTime StartDate;
    public string Token;
    public string TextFormat;
    public int Reward;
    public bool IsLong;
    /// <summary>
    /// Null means the quest counts every colour. A value restricts it to one colour and adds that
    /// colour's name to Text.
    /// </summary>
    public GameManager.TYPE? Type;

    /// <summary>
    /// Every quest gets today's date, a new GUID token and a default reward of 20, which subclasses
    /// may change, as PvpQuest sets 30.
    /// </summary>
    public DailyQuest()
    {
        StartDate = DateTime.Today;
        Token = Guid.NewGuid().ToString();
        Reward = 20;
    }

    public string Text
    {
        get
        {
            if(Type.HasValue)
            {
                // The format receives MaxSteps and then the translated colour name as its
                // arguments.
                return Translator.Get(TextFormat, MaxSteps, GetColor(Type.Value));
            }
            else
            {
                return Translator.Get(TextFormat, MaxSteps);
            }            
        }
    }

    /// <summary>
    /// The clone is a plain DailyQuest, not a subclass. Reward and Token are not copied, so they
    /// take the constructor's 20 and a new GUID, and CurrentSteps starts at 0. The target triples,
    /// so 75 becomes 225, except for Id 2, which is set to 3.
    /// </summary>
    public DailyQuest CloneAsLong()
    {
        return new DailyQuest
        {
            Id = Id,
            MaxSteps = Id == 2 ? 3 : MaxSteps * 3, // pvp
            TextFormat = TextFormat,
            IsLong = true,
            StartDate = StartDate,
            Type = Type,
        };
    }
    
    /// <summary>
    /// Ids outside 1–5 do nothing here, while WillQuestProgress throws for them.
    /// </summary>
    public virtual void CompleteQuest(GameManager gameManager)
    {
        switch (Id)
        {
            case 1: CristalBreakQuest.CompleteQuest(gameManager, this); break;
            case 2: PvpQuest.CompleteQuest(gameManager, this); break;
            case 3: DragonPowerQuest.CompleteQuest(gameManager, this); break;
            case 4: PlayedQuest.CompleteQuest(gameManager, this); break;
            case 5: VictoryQuest.CompleteQuest(gameManager, this); break;
        }
    }

    public virtual bool WillQuestProgress(GameManager gameManager)
    {
        switch (Id)
        {
            case 1: return CristalBreakQuest.WillQuestProgress(gameManager, this);
            case 2: return PvpQuest.WillQuestProgress(gameManager, this);
            case 3: return DragonPowerQuest.WillQuestProgress(gameManager, this);
            case 4: return PlayedQuest.WillQuestProgress(gameManager, this);
            case 5: return VictoryQuest.WillQuestProgress(gameManager, this);
        }

        throw new NotImplementedException();
    }

    /// <summary>
    /// latestQuestId excludes that Id, and forbiddenQuests excludes by runtime type, so a long
    /// clone, being a plain DailyQuest, matches no candidate. Ordering by Random.value shuffles the
    /// list, and First throws if every candidate was filtered out.
    /// </summary>
    public static DailyQuest GetRandom(int? latestQuestId, IEnumerable<DailyQuest> forbiddenQuests = null)
    {
        // New instances are built on every call, so the random colour choices in the subclass
        // constructors are rolled again each time.
        var quests = new List<DailyQuest>
        {
            new PvpQuest(),
            new CristalBreakQuest(),
            new DragonPowerQuest(),
            new PlayedQuest(),
            new VictoryQuest()
        };

        var quest = quests
            .Where(q => q.Id != latestQuestId || latestQuestId == null)
            .Where(q => forbiddenQuests == null || !forbiddenQuests.Any(q2 => q.GetType() == q2.GetType()))
            .OrderBy(q => UnityEngine.Random.value)
            .First();

        return quest;
    }

    /// <summary>
    /// Returns null for any type not listed, such as None.
    /// </summary>
    protected string GetColor(GameManager.TYPE type)
    {
        switch(type)
        {
            case GameManager.TYPE.Blue:
                return Translator.Get("[blue]");
            case GameManager.TYPE.Green:
                return Translator.Get("[green]");
            case GameManager.TYPE.Purple:
                return Translator.Get("[purple]");
            case GameManager.TYPE.Red:
                return Translator.Get("[red]");
            case GameManager.TYPE.Yellow:
                return Translator.Get("[yellow]");
        }

        return null;
    }
}
