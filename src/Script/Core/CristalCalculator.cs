/*
 * Simulates one cristal swap on a private 7x7 board copy and four copied heroes, leaving the live
 * objects untouched. SwitchCristals swaps two cells. CheckMatches then repeatedly marks runs of
 * three or more, credits their power to heroes, removes them and collapses the board. It stops
 * after _maxDepth cascades, or, with _calculateAll, when no run is left. The copying constructor
 * lets a later swap be tried on an earlier result without altering it, and SpecialPoints and
 * TotalPower summarise the outcome.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class CristalCalculator
{
    /// <summary>
    /// Weight is not copied because ResetWeight clears it before every scan.
    /// </summary>
    public class VCristal
    {
        public float power;
        public GameManager.TYPE Type;
        public float weight;
        public bool isUpgraded;
        public bool isDowngraded;

        public VCristal(Cristal cristal)
        {
            this.power = cristal.power;
            this.Type = cristal.Type;
            this.isUpgraded = cristal.isUpgraded;
            this.isDowngraded = cristal.isDowngraded;
        }

        public VCristal(VCristal cristal)
        {
            this.power = cristal.power;
            this.Type = cristal.Type;
            this.isUpgraded = cristal.isUpgraded;
            this.isDowngraded = cristal.isDowngraded;
        }
    }

    public class VHero
    {
        public float rawPower;
        public int SpecialPoints;
        public float SpecialMultiplier;
        public float NormalMultiplier;
        public float MaxPower;
        public GameManager.TYPE Type;
        public float Health;

        /// <summary>
        /// Special points boost raw power, rounded up and clamped to 0..MaxPower, e.g. rawPower 10
        /// with 2 points and multiplier 0.25 gives 15.
        /// </summary>
        public int Power => (int)Math.Max(0, Math.Min(MaxPower, Math.Ceiling(rawPower * (1 + SpecialPoints * SpecialMultiplier))));

        public VHero(Hero hero)
        {
            this.rawPower = hero.rawPower;
            this.SpecialPoints = hero.SpecialPoints;
            this.SpecialMultiplier = hero.SpecialMultiplier;
            this.NormalMultiplier = hero.NormalMultiplier;
            this.MaxPower = hero.MaxPower;
            this.Health = hero.Health;
            this.Type = hero.Type;
        }

        public VHero(VHero hero)
        {
            this.rawPower = hero.rawPower;
            this.SpecialPoints = hero.SpecialPoints;
            this.SpecialMultiplier = hero.SpecialMultiplier;
            this.NormalMultiplier = hero.NormalMultiplier;
            this.MaxPower = hero.MaxPower;
            this.Health = hero.Health;
            this.Type = hero.Type;
        }
    }

    public VHero[] Heroes = new VHero[4];
    public VCristal[,] Cristals = new VCristal[7, 7];

    public int DragonPowerGain;
    public int X1;
    public int Y1;
    public int X2;
    public int Y2;
    public int SpecialPoints;
    public int TotalPower;
    /// <summary>
    /// Set only by the copying constructor; null when built from the live board.
    /// </summary>
    public CristalCalculator PrevCalculator;
    
    private int _missingDragonPower;
    private int _maxDepth;
    private int _dragonPowerMultiplier;
    private int _depth;
    private bool _calculateAll;
    
    public CristalCalculator(CristalCalculator prevCalculator, int maxDepth, int missingDragonPower, bool calculateAll)
    {
        this.PrevCalculator = prevCalculator;
        this._calculateAll = calculateAll;
        this._missingDragonPower = missingDragonPower;
        this._maxDepth = maxDepth;
        
        for (int i = 0; i < 7; i++)
        {
            for (int j = 0; j < 7; j++)
            {
                if (prevCalculator.Cristals[i, j] != null)
                {
                    this.Cristals[i, j] = new VCristal(prevCalculator.Cristals[i, j]);
                }
            }
        }

        // The source must hold at least four heroes; copies keep credits here from reaching it.
        for (int i = 0; i < 4; i++)
        {
            this.Heroes[i] = new VHero(prevCalculator.Heroes[i]);
        }
    }

    public CristalCalculator(Cristal[,] cristals, Hero[] heroes, int maxDepth, int missingDragonPower, bool calculateAll)
    {
        this._calculateAll = calculateAll;
        this._missingDragonPower = missingDragonPower;
        this._maxDepth = maxDepth;

        for (int i = 0; i < 7; i++)
        {
            for (int j = 0; j < 7; j++)
            {
                if (cristals[i, j] != null)
                {
                    this.Cristals[i, j] = new VCristal(cristals[i, j]);
                }
            }
        }

        for (int i = 0; i < 4; i++)
        {
            this.Heroes[i] = new VHero(heroes[i]);
        }       
    }

    /// <summary>
    /// Depth and the cascade counter restart at zero, so each call counts its own cascade.
    /// </summary>
    public void SwitchCristals(int x1, int y1, int x2, int y2)
    {
        this.X1 = x1;
        this.X2 = x2;
        this.Y1 = y1;
        this.Y2 = y2;
        this._dragonPowerMultiplier = 0;
        this._depth = 0;

        var temp = Cristals[x1, y1];
        Cristals[x1, y1] = Cristals[x2, y2];
        Cristals[x2, y2] = temp;

        CheckMatches();

        SpecialPoints = Heroes.Sum(h => h.SpecialPoints);
        TotalPower = Heroes.Sum(h => h.Power);
    }

    private void CheckMatches()
    {
        // Each recursive call is one cascade step; the first scan after the swap is depth 1.
        _depth++;
        _dragonPowerMultiplier++;

        ResetWeight();

        // Both scans always run, so a cristal in a vertical and a horizontal run gains weight from
        // each.
        bool vertical = CalculateVerticalWeight();
        bool horizontal = CalculateHorizontalWeight();

        if (vertical || horizontal)
        {
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    var cristal = Cristals[i, j];
                    if (cristal != null && cristal.weight > 0)
                    {
                        if (_depth <= _maxDepth)
                        {
                            // Single throws unless exactly one hero has the cristal's type; a dead
                            // hero's share goes to a random living hero.
                            var hero = Heroes.Single(h => h.Type == cristal.Type);

                            if (hero.Health <= 0)
                            {
                                hero = Heroes.Where(h => h.Health > 0).OrderBy(h => GameManager.Random.Next()).FirstOrDefault();
                            }

                            hero.rawPower += cristal.power;

                            // Weight 5 or more grants 2 special points and weight 4 at least 1. A
                            // cristal in two crossing runs of 3 gets 3, then max(0, 3-1) + 3 = 5,
                            // so 2 points.
                            if (cristal.weight > 4)
                            {
                                hero.SpecialPoints = 2;
                            }
                            else if (cristal.weight > 3 && hero.SpecialPoints < 1)
                            {
                                hero.SpecialPoints = 1;
                            }
                        }

                        // Matched cristals are removed even past _maxDepth, where they no longer
                        // give power.
                        Cristals[i, j] = null;
                    }
                }
            }

            // Without _calculateAll the cascade stops once _depth reaches _maxDepth.
            if (this._depth < this._maxDepth || this._calculateAll)
            {
                CollapseAll();

                CheckMatches();
            }
        }
    }

    private void ResetWeight()
    {
        foreach (var c in Cristals)
        {
            if (c != null)
            {
                c.weight = 0;
            }
        }
    }

    private bool CalculateVerticalWeight()
    {
        bool changed = false;

        List<VCristal> matches = new List<VCristal>();
        for(int i=0; i<7; i++) // Column
        {
            matches.Clear();

            for(int j=0; j<7; j++) // Row
            {
                // Runs follow the second index with the first fixed; the call after the loop
                // flushes a run that ends at the edge.
                changed |= CheckMatch(i, j, matches);
            }

            changed |= AffectWeight(matches);
        }

        return changed;
    }

    private bool CalculateHorizontalWeight()
    {
        bool changed = false;

        List<VCristal> matches = new List<VCristal>();
        for(int i=0; i<7; i++) // Row
        {
            matches.Clear();

            for(int j=0; j<7; j++) // Column
            {
                changed |= CheckMatch(j, i, matches);
            }

            changed |= AffectWeight(matches);
        }

        return changed;
    }

    /// <summary>
    /// Extends the current run, or flushes it to AffectWeight and starts over. A None-type cristal
    /// can start a run but nothing can join it, so it never matches.
    /// </summary>
    private bool CheckMatch(int i, int j, List<VCristal> matches)
    {
        bool affected = false;
        var cristal = Cristals[i, j];

        if (cristal == null)
        {
            affected = AffectWeight(matches);
            matches.Clear();
        }
        else if (!matches.Any() || (cristal.Type != GameManager.TYPE.None && cristal.Type == matches.First().Type))
        {
            matches.Add(cristal);
        }
        else
        {
            affected = AffectWeight(matches);
            matches.Clear();
            matches.Add(cristal);
        }

        return affected;
    }

    private bool AffectWeight(List<VCristal> matchList)
    {
        bool affected = false;
        var count = matchList.Count;
        if (count >= 3)
        {
            // Any upgraded cristal adds 1 to the whole run and any downgraded one subtracts 1, so
            // both together cancel; a run of 3 with one upgraded cristal gives weight 4.
            var isUpgraded = matchList.Any(c => c.isUpgraded);
            var isDowngraded = matchList.Any(c => c.isDowngraded);

            affected = true;
    
            foreach (var cristal in matchList)
            {
                cristal.weight = Math.Max(0, cristal.weight - 1) + count + (isUpgraded ? 1 : 0) - (isDowngraded ? 1 : 0);
            }
        }

        return affected;
    }

    // No row or column only - because of UI animation
    private void CollapseAll()
    {
        VCristal temp = null;
        // Pulls each cristal toward index 0 along the second index by the number of empty cells
        // before it, e.g. [A, null, B] becomes [A, B, null]. Emptied cells stay null and no new
        // cristals are added.
        for (int i = 0; i < 7; ++i)
        {
            int gap = 0;
            for (int j = 0; j < 7; ++j)
            {
                temp = Cristals[i, j];
                if (temp == null)
                {
                    gap++;
                }
                else if (gap > 0)
                {
                    Cristals[i, j] = null;
                    Cristals[i, j - gap] = temp;
                }
            }
        }
    }
}
