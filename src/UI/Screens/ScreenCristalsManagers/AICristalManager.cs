/*
 * Chooses the AI's next crystal swap by simulating candidate swaps on a virtual copy of the board
 * and heroes. Calculate sets the search depth from the AI level, along with how many top
 * candidates the final pick may choose from. It then waits for the board to settle and expands the
 * first level of swaps into tempMoves. Each ResumeCalculation call scores and expands up to 100
 * pending lists and keeps the best few in moves. Once the queue is empty, it picks one of the top
 * lists at random and stores that list's first swap in NextMove, which SwitchCristals then plays
 * on the real board.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;

public class AICristalManager : CristalManager {

	/// <summary>
	/// Copy of a board cell used by the simulation. Weight is the match score set by AffectWeight,
	/// and VirtuallyDestroyCristal removes any cristal whose Weight is above zero.
	/// </summary>
	private class VirtualCristal {
		public int Weight { get; set; }

		public float Power { get; set; }

		public GameManager.TYPE Type { get; set; }

		/// <summary>
		/// Weight is not copied because AffectAllWeight zeroes every weight before GivePower or
		/// VirtuallyDestroyCristal reads it.
		/// </summary>
		public VirtualCristal Clone() {
			return new VirtualCristal {
				Type = Type,
				Power = Power
			};
		}
	}

	/// <summary>
	/// Copy of a hero's stats for the simulation. GivePower raises RawPower and SpecialPoints, and
	/// MaxPower caps the result in GetTotalPower.
	/// </summary>
	private class VirtualHero {
		public GameManager.TYPE Type { get; set; }

		public float RawPower { get; set; }

		public float SpecialMultiplier { get; set; }

		public float SpecialPoints { get; set; }

		public float NormalMultiplier { get; set; }

		public float MaxPower { get; set; }

		public VirtualHero Clone() {
			return new VirtualHero {
				Type = Type,
				RawPower = RawPower,
				SpecialMultiplier = SpecialMultiplier,
				SpecialPoints = SpecialPoints,
				NormalMultiplier = NormalMultiplier,
				MaxPower = MaxPower
			};
		}
	}

	public class Position {
		public int X { get; set; }

		public int Y { get; set; }
	}

	/// <summary>
	/// One swap of two neighbouring cells, given as board indices.
	/// </summary>
	public class Move {
		public Move(int x1, int y1, int x2, int y2) {
			First = new Position { X = x1, Y = y1 };
			Second = new Position { X = x2, Y = y2 };
		}

		public Position First { get; set; }

		public Position Second { get; set; }

		public Move Clone() {
			return new Move(First.X, First.Y, Second.X, Second.Y);
		}
	}
	#region Move list sorting
	/// <summary>
	/// One candidate swap sequence: the virtual board after the swaps, the heroes' simulated stats,
	/// and the depth limit maxMoves.
	/// </summary>
	private class MoveList {
		public List<VirtualHero> initHeroes;
		public List<VirtualHero> heroes;
		public List<Move> moves;
		public VirtualCristal[,] cristals;
		public int maxMoves;

		/// <summary>
		/// When called with only a count, as Clone does, it leaves cristals null and both hero
		/// lists empty for the caller to fill.
		/// </summary>
		public MoveList(int movesCount, Cristal[,] lCristals = null, Hero[] lHeroes = null) {
			maxMoves = movesCount;
			if (lCristals != null) {
				cristals = new VirtualCristal[lCristals.GetLength(0), lCristals.GetLength(1)];
				Cristal cristal;
				for (int x = 0; x < lCristals.GetLength(0); ++x) {
					for (int y = 0; y < lCristals.GetLength(1); ++y) {
						if ((cristal = lCristals[x, y]) != null) {
							// Each cristal is placed at its own X and Y, not at the loop indices.
							cristals[cristal.X, cristal.Y] = new VirtualCristal {
								Type = cristal.Type,
								Power = cristal.power
							};
						}
					}
				}
			}

			moves = new List<Move>();
			heroes = new List<VirtualHero>();
			initHeroes = new List<VirtualHero>();
			if (lHeroes != null) {
				foreach (Hero hero in lHeroes) {
					// A dead hero gets float.MaxValue as MaxPower, so GetTotalPower never caps its
					// power.
					heroes.Add(new VirtualHero {
						Type = hero.Type,
						RawPower = hero.rawPower,
						SpecialMultiplier = hero.SpecialMultiplier,
						SpecialPoints = hero.SpecialPoints,
						NormalMultiplier = hero.NormalMultiplier,
						MaxPower = hero.Health <= 0 ? float.MaxValue : hero.MaxPower
					});
				}
				// Here initHeroes holds the same objects as heroes, so changes to heroes also show
				// in this list's initial totals.
				initHeroes.AddRange(heroes);
			}
		}

		public float InitTotalPower {
			get {
				return GetTotalPower(initHeroes);
			}
		}

		public float TotalPower {
			get {
				return GetTotalPower(heroes);
			}
		}

		public float DeltaPower {
			get {
				return TotalPower - InitTotalPower;
			}
		}

		public float InitTotalSpecials {
			get {
				return GetTotalSpecials(initHeroes);
			}
		}

		public float TotalSpecials {
			get {
				return GetTotalSpecials(heroes);
			}
		}

		public float DeltaSpecials {
			get {
				return TotalSpecials - InitTotalSpecials;
			}
		}

		/// <summary>
		/// In the copy, both heroes and initHeroes are fresh clones of this list's current heroes,
		/// so the copy's initial totals start from the state at cloning time.
		/// </summary>
		public MoveList Clone() {
			MoveList res = new MoveList(maxMoves);

			// Clone cristals
			res.cristals = new VirtualCristal[cristals.GetLength(0), cristals.GetLength(1)];
			for (int x = 0; x < cristals.GetLength(0); ++x)
				for (int y = 0; y < cristals.GetLength(1); ++y)
					if (cristals[x, y] != null)
						res.cristals[x, y] = cristals[x, y].Clone();

			// Clone moves
			foreach (Move move in moves)
				res.moves.Add(move.Clone());

			// Clone heroes and initheroes
			foreach (VirtualHero hero in heroes) {
				res.heroes.Add(hero.Clone());
				res.initHeroes.Add(hero.Clone());
			}

			return res;
		}

		/// <summary>
		/// Each hero adds RawPower times one plus SpecialPoints times SpecialMultiplier, capped at
		/// MaxPower. For example, RawPower 10 with 2 points and multiplier 0.5 gives 20, cut to 15
		/// if MaxPower is 15.
		/// </summary>
		private float GetTotalPower(List<VirtualHero> lheroes) {
			return lheroes.Sum(h => Math.Min(h.RawPower * (1f + h.SpecialPoints * h.SpecialMultiplier), h.MaxPower));
		}

		/// <summary>
		/// Squaring favours concentrated specials: one hero with 2 points scores 4, while two
		/// heroes with 1 point each score 2.
		/// </summary>
		private float GetTotalSpecials(List<VirtualHero> lheroes) {
			return (float)lheroes.Sum(h => Math.Pow(h.SpecialPoints, 2));
		}
	}

	#endregion
	public int bufferLength;
	public Text TextUI;

	/// <summary>
	/// Set by ResumeCalculation when the search ends, and null if no swap was found. SwitchCristals
	/// reads it and clears it.
	/// </summary>
	public Move NextMove;

	/// <summary>
	/// Null while waiting for the board to settle, true while queued lists remain for another
	/// ResumeCalculation call, and false during a batch and after the search ends.
	/// </summary>
	public bool? readyForNextCalc;

	/// <summary>
	/// The best scored lists so far, kept sorted and trimmed to buffer entries by AddMove.
	/// </summary>
	private List<MoveList> moves;
	/// <summary>
	/// Lists that have been simulated but not yet scored or expanded.
	/// </summary>
	private List<MoveList> tempMoves;
	private int buffer = 10;
	private int bestOfMoves;

	/// <summary>
	/// Needs NextMove to be set. If the real cristals cannot be switched, nothing is played,
	/// although NextMove has already been cleared.
	/// </summary>
	public IEnumerator SwitchCristals() {
		startCristal = cristals[NextMove.First.X, NextMove.First.Y];
		endCristal = cristals[NextMove.Second.X, NextMove.Second.Y];
		NextMove = null;

		if (AreCristalSwitchable(startCristal, endCristal)) {
			startCristal.Highlight(true);
			SoundEffectsManager.Current().Play("cristal selection");
			yield return new WaitForSeconds(0.5f);
			endCristal.Highlight(true);
			SoundEffectsManager.Current().Play("cristal selection");

			yield return new WaitForSeconds(0.5f);
			SwitchCristalsAndCheckMatches();
		}
	}

	/// <summary>
	/// bestOfMoves is how many top lists the final random pick may choose from, and movesCount is
	/// the search depth in swaps.
	/// </summary>
	public void Calculate() {
		int movesCount;
		// The cast requires this manager's player to be an AIPlayer.
		switch (((AIPlayer)player).aiLevel) {
			case AIPlayer.AI_LEVEL.Divine:
				bestOfMoves = 1;
				movesCount = GetDivineMaxMoves();
				break;

			case AIPlayer.AI_LEVEL.VeryHard:
				// With 3 actions left, VeryHard searches two swaps deep and picks among the top 3.
				// With 2 left, it searches one swap deep and takes the best.
				bestOfMoves = player.actionsLeft == 2 ? 1 : 3;
				movesCount = player.actionsLeft > 2 ? 2 : 1;
				break;
			case AIPlayer.AI_LEVEL.Hard:
				bestOfMoves = 5;
				// Hard searches two swaps deep only when more than 3 actions are left, and takes
				// the single best list when exactly 3 remain.
				bestOfMoves = player.actionsLeft == 3 ? 1 : 5;
				movesCount = player.actionsLeft > 3 ? 2 : 1;
				break;
			case AIPlayer.AI_LEVEL.Medium:
				bestOfMoves = 5;
				movesCount = 1;
				break;
			case AIPlayer.AI_LEVEL.Easy:
			default:
				bestOfMoves = 10;
				movesCount = 1;
				break;
		}

		tempMoves = new List<MoveList>();
		moves = new List<MoveList>();
		// The root list has no moves, so Calculate only expands it and never scores it.
		MoveList firstMoveList = new MoveList(movesCount, cristals, GetComponentInParent<Player>().GetComponentsInChildren<Hero>());
		// WaitForCalculation sets this to true after the first expansion.
		readyForNextCalc = null;
		StartCoroutine(WaitForCalculation(firstMoveList));
	}

	/// <summary>
	/// Searches two swaps deep when more than 1 action is left and playerPerRound exceeds 1, or
	/// when more than 2 are left otherwise. In all other cases it searches one swap deep.
	/// </summary>
	private int GetDivineMaxMoves() {
		var isMultiPlayer = GetComponentInParent<GameManager>().playerPerRound > 1;
		if (isMultiPlayer) {
			if (player.actionsLeft > 1) {
				return 2;
			}

			return 1;
		}

		if (player.actionsLeft > 2) {
			return 2;
		}

		return 1;
	}

	private IEnumerator WaitForCalculation(MoveList firstMoveList) {
		// While an object named CristalEnergy(Clone) exists and the player is Ready, it polls
		// every half second by starting a fresh coroutine. In any other state it expands the root
		// immediately.
		if (GameObject.Find("CristalEnergy(Clone)") != null && player.state == Player.STATE.Ready) {
			yield return new WaitForSeconds(0.5f);
			StartCoroutine(WaitForCalculation(firstMoveList));
		} else {
			Calculate(firstMoveList);
			readyForNextCalc = true;
		}
	}

	public void ResumeCalculation() {
		readyForNextCalc = false;
		// Each call handles at most 100 lists, so a deep search is spread over several calls.
		var nextMoves = tempMoves.Take(Math.Min(100, tempMoves.Count)).ToList();
		foreach (MoveList move in nextMoves) {
			tempMoves.Remove(move);
			Calculate(move);
		}

		if (!tempMoves.Any()) {
			// These baselines come from the real heroes and are compared against each candidate
			// below.
			float totalPower = heroManager.Getheroes().Sum(h => h.Power);
			float totalSpecials = heroManager.Getheroes().Sum(h => h.SpecialPoints);

			if (!moves.Any()) {
				NextMove = null;
				return;
			}

			// Keeps only the lists that raise total power, unless none does.
			if (moves.Any(m => m.TotalPower > totalPower)) {
				moves = moves.Where(m => m.TotalPower > totalPower).ToList();
			}

			// Levels ordered above VeryHard in the enum also filter on specials, again only when
			// some list beats the baseline.
			if (((AIPlayer)player).aiLevel > AIPlayer.AI_LEVEL.VeryHard && moves.Any(m => m.TotalSpecials > totalSpecials)) {
				moves = moves.Where(m => m.TotalSpecials > totalSpecials).ToList();
			}

			// Uses the same order as AddMove: most specials, then fewest swaps, then most power.
			// With bestOfMoves 1 the random pick always takes the top list.
			moves = moves.OrderByDescending(m => m.TotalSpecials).ThenBy(m => m.moves.Count).ThenByDescending(m => m.TotalPower).Take(Math.Min(bestOfMoves, moves.Count)).ToList();
			var randomMove = moves[GameManager.Random.Next(0, moves.Count)];
			// Only the first swap is played; the deeper swaps serve only to rank it.
			NextMove = randomMove.moves[0];
		} else {
			// More lists remain, so the caller can run another batch.
			readyForNextCalc = true;
		}
	}

	/// <summary>
	/// Scores a list that has at least one swap. If the depth limit is not yet reached, it then
	/// queues one clone per legal swap of each cell with its neighbour at x + 1 and at y + 1, so
	/// each adjacent pair is tried once.
	/// </summary>
	private void Calculate(MoveList move) {
		if (move.moves.Count > 0) {
			// Before scoring, this zeroes the specials of any hero type that has no living real
			// hero.
			move = AffectHeroHealth(move);
			AddMove(move);
		}

		if (move.moves.Count >= move.maxMoves) {
			//se è il massimo livello di chiamate ricorsive mi fermo
			return;
		}

		int rows = move.cristals.GetLength(0);
		int cols = move.cristals.GetLength(1);
		VirtualCristal currentcristal;
		VirtualCristal nextcristal;
		MoveList newMove;

		for (int x = 0; x < rows; x++) {
			for (int y = 0; y < cols; y++) {
				currentcristal = move.cristals[x, y];
				if (currentcristal == null)
					continue;

				nextcristal = x + 1 < rows ? move.cristals[x + 1, y] : null;
				// Swapping two cristals of the same type changes nothing, so those pairs are
				// skipped.
				if (nextcristal != null && nextcristal.Type != currentcristal.Type) {
					// Legality is checked on the real cristals at the same indices, not on the
					// virtual board.
					if (AreCristalSwitchable(cristals[x, y], cristals[x + 1, y])) {
						newMove = move.Clone();
						newMove.moves.Add(new Move(x, y, x + 1, y));
						newMove.cristals[x, y] = nextcristal;
						newMove.cristals[x + 1, y] = currentcristal;
						// Only the y line and the two x lines through the swapped cells can form
						// new matches, so only they are rescanned.
						ConsumeMatches(newMove, new int[] { y }, new int[] { x, x + 1 });
						tempMoves.Add(newMove);
					}
				}
				nextcristal = y + 1 < cols ? move.cristals[x, y + 1] : null;
				if (nextcristal != null && nextcristal.Type != currentcristal.Type) {
					if (AreCristalSwitchable(cristals[x, y], cristals[x, y + 1])) {
						newMove = move.Clone();
						newMove.moves.Add(new Move(x, y, x, y + 1));
						newMove.cristals[x, y] = nextcristal;
						newMove.cristals[x, y + 1] = currentcristal;
						ConsumeMatches(newMove, new int[] { y, y + 1 }, new int[] { x });
						tempMoves.Add(newMove);
					}
				}

			}
		}
	}

	/// <summary>
	/// Resolves a swap and its cascade. It weights the given lines, pays each hero for the weighted
	/// cristals of its type, removes those cristals, and recurses on the lines where cristals fell.
	/// Each round removes at least one cristal, so the recursion ends.
	/// </summary>
	private void ConsumeMatches(MoveList move, IEnumerable<int> rows, IEnumerable<int> cols) {
		AffectAllWeight(rows.Distinct(), cols.Distinct(), move.cristals);
		foreach (VirtualHero hero in move.heroes) {
			GivePower(move.cristals, hero);
		}

		var consumedRows = new List<int>();
		var consumedCols = new List<int>();
		if (VirtuallyDestroyCristal(move.cristals, consumedRows, consumedCols)) {
			// If nothing fell, both lists are empty, and the next round rescans every line of the
			// board.
			ConsumeMatches(move, consumedRows.Distinct(), consumedCols.Distinct());
		}
	}

	/// <summary>
	/// Zeroing first means only matches on the scanned lines count.
	/// </summary>
	private void AffectAllWeight(IEnumerable<int> rows, IEnumerable<int> cols, VirtualCristal[,] vCristals) {
		foreach (VirtualCristal cristal in vCristals) {
			if (cristal != null)
				cristal.Weight = 0;
		}

		AffectHorizontalWeight(rows, vCristals);
		AffectVerticalWeight(cols, vCristals);
	}

	private void AffectVerticalWeight(IEnumerable<int> cols, VirtualCristal[,] vCristals) {
		// When no columns are given, every x index is scanned.
		if (cols == null || !cols.Any()) {
			var colList = new List<int>();
			for (int i = 0; i < cristals.GetLength(0); ++i) {
				colList.Add(i);
			}
			cols = colList;
		}

		int colCount = cristals.GetLength(1);
		var matchList = new List<VirtualCristal>();
		foreach (int x in cols) {
			matchList.Clear();
			for (int y = 0; y < colCount; ++y)
				CheckMatch(x, y, matchList, vCristals);
			AffectWeight(matchList);
		}
	}

	private void AffectHorizontalWeight(IEnumerable<int> rows, VirtualCristal[,] vCristals) {
		// When no rows are given, every y index is scanned.
		if (rows == null || !rows.Any()) {
			var rowsList = new List<int>();
			for (int i = 0; i < cristals.GetLength(1); ++i) {
				rowsList.Add(i);
			}
			rows = rowsList;
		}

		int rowCount = cristals.GetLength(0);
		var matchList = new List<VirtualCristal>();
		foreach (int y in rows) {
			matchList.Clear();
			for (int x = 0; x < rowCount; ++x)
				CheckMatch(x, y, matchList, vCristals);
			AffectWeight(matchList);
		}
	}

	/// <summary>
	/// A run-length scan: a null cell or a change of type closes the current run and scores it. The
	/// caller scores the last run after the line ends.
	/// </summary>
	private void CheckMatch(int x, int y, List<VirtualCristal> matchList, VirtualCristal[,] vCristals) {
		VirtualCristal cristal = vCristals[x, y];
		if (cristal == null) {
			AffectWeight(matchList);
			matchList.Clear();
		} else if (!matchList.Any() || cristal.Type == matchList.First().Type) {
			matchList.Add(cristal);
		} else {
			AffectWeight(matchList);
			matchList.Clear();
			matchList.Add(cristal);
		}
	}

	/// <summary>
	/// A run of three or more adds its length to each cristal in it. A cristal that is already
	/// weighted loses 1 first, so one in a run of 3 crossed by another run of 3 ends at 2 + 3 = 5.
	/// </summary>
	private void AffectWeight(List<VirtualCristal> matchList) {
		int matchCount = matchList.Count;
		if (matchCount >= 3) {
			foreach (VirtualCristal item in matchList) {
				item.Weight = Math.Max(0, item.Weight - 1) + matchCount;
			}
		}
	}

	private void GivePower(VirtualCristal[,] vCristals, VirtualHero hero) {
		for (int x = 0; x < vCristals.GetLength(0); ++x) {
			for (int y = 0; y < vCristals.GetLength(1); ++y) {
				VirtualCristal cristal = vCristals[x, y];
				if (cristal != null && cristal.Type == hero.Type) {
					if (cristal.Weight > 0) {
						// Each weighted cristal of the hero's type adds its Power. This runs
						// before removal, so each cristal pays out once per round.
						hero.RawPower += cristal.Power;
					}

					// SpecialPoints only rises, to the weight minus 3 clamped to 0..2: a run of 3
					// gives 0, a run of 4 gives 1, and a run of 5 or a cross gives 2.
					hero.SpecialPoints = Math.Max(hero.SpecialPoints, Math.Max(0, Math.Min(2, cristal.Weight - 3)));
				}
			}
		}
	}

	/// <summary>
	/// Removes every weighted cristal, then drops the survivors toward y = 0 in each column and
	/// records each moved cristal's new y and x. The freed cells at the top stay null because no
	/// new cristals are spawned.
	/// </summary>
	private bool VirtuallyDestroyCristal(VirtualCristal[,] vCristals, List<int> rows, List<int> cols) {
		bool consumed = false;
		for (int x = 0; x < vCristals.GetLength(0); ++x) {
			for (int y = 0; y < vCristals.GetLength(1); ++y) {
				VirtualCristal cristal = vCristals[x, y];
				if (cristal != null && cristal.Weight > 0) {
					vCristals[x, y] = null;
					consumed = true;
				}
			}
		}

		if (consumed) {
			int countBelow;
			VirtualCristal cristal;
			for (int x = 0; x < vCristals.GetLength(0); ++x) {
				countBelow = 0;
				for (int y = 0; y < vCristals.GetLength(1); ++y) {
					cristal = vCristals[x, y];
					if (cristal == null) {
						++countBelow;
					} else if (countBelow > 0) {
						vCristals[x, y] = null;
						// For example, a column holding A, null, null, B at y 0 to 3 moves B from
						// 3 to 1.
						vCristals[x, y - countBelow] = cristal;
						rows.Add(y - countBelow);
						cols.Add(x);
					}
				}
			}
		}


		return consumed;
	}

	/// <summary>
	/// Adding one list and then dropping the last keeps at most buffer lists.
	/// </summary>
	private void AddMove(MoveList move) {
		moves.Add(move);

		moves = (from m in moves
				 orderby m.TotalSpecials descending, m.moves.Count, m.TotalPower descending
				 select m).ToList();

		if (moves.Count > buffer) {
			moves.Remove(moves.Last());
		}
	}

	/// <summary>
	/// Reads the real heroes on every call and returns the same list it was given.
	/// </summary>
	private MoveList AffectHeroHealth(MoveList move) {
		Hero[] heroes = GetComponentInParent<Player>().GetComponentsInChildren<Hero>();
		foreach (VirtualHero vHero in move.heroes) {
			if (!heroes.Any(h => h.Type == vHero.Type && h.Health > 0)) {
				vHero.SpecialPoints = 0;
			}
		}

		return move;
	}
}
