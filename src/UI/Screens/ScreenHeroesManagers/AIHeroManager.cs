/*
 * Decides whether swapping the lines of two of the AI's heroes improves the matchup against the
 * opponent, and performs the best such swap. IsHeroMoveWorthIt scores the current lineup and every
 * pair swap with CalculateScore, keeping a swap only if Score.GreaterThan says it is strictly
 * better. If one is found, MoveHeroes selects both heroes with short pauses and asks the base
 * class to switch them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AIHeroManager : HeroManager {

	public HeroManager GetOpponent() {
		return GameManager.InactivePlayer.heroManager;
	}

	public bool IsHeroMoveWorthIt() {
		// Sorting both teams by Line makes index i pair the heroes facing each other.
		// CalculateScore reads opponent[i] for every team index, so the opponent needs at least as
		// many heroes as the team.
		Hero[] opponentHeroes = GetOpponent().Getheroes().OrderBy(h => h.Line).ToArray();
		Hero[] teamHeroes = Getheroes().OrderBy(h => h.Line).ToArray();

		int? l1 = null;
		int? l2 = null;
		Score maxScore = CalculateScore(teamHeroes, opponentHeroes);
		for (int i = 0; i < teamHeroes.Length - 1; ++i) {
			for (int j = i + 1; j < teamHeroes.Length; ++j) {
				Score newScore = CalculateScore(teamHeroes, opponentHeroes, i, j);
				// Because the comparison is strict, an equal score leaves the lineup unchanged. A
				// null score, meaning both heroes are dead, is skipped.
				if (newScore != null && newScore.GreaterThan(maxScore)) {
					l1 = i;
					l2 = j;
					maxScore = newScore;
				}
			}
		}

		if (l1 != null && l2 != null) {
			StartCoroutine(MoveHeroes(l1.Value, l2.Value));
			return true;
		}

		return false;
	}

	/// <summary>
	/// startHero and endHero are each set after a selection and a pause, and then TrySwitchHeroes
	/// performs the switch.
	/// </summary>
	private IEnumerator MoveHeroes(int l1, int l2) {
		Getheroes()[l1].Select();
		yield return new WaitForSeconds(0.3f);
		startHero = Getheroes()[l1];

		Getheroes()[l2].Select();
		yield return new WaitForSeconds(0.3f);
		endHero = Getheroes()[l2];

		TrySwitchHeroes();
	}

	/// <summary>
	/// Without l1 and l2 it scores the current lineup; with them, lines l1 and l2 trade heroes.
	/// Swapping two dead heroes returns null.
	/// </summary>
	private Score CalculateScore(Hero[] team, Hero[] opponent, int? l1 = null, int? l2 = null) {
		float opponentHealth = opponent[0].GetComponentInParent<Player>().currentHealth;
		float teamHealth = team[0].GetComponentInParent<Player>().currentHealth;
		Score score = new Score();

		if (l1 != null && l2 != null && team[l1.Value].Health <= 0 && team[l2.Value].Health <= 0)
			return null;

		Hero enemyHero;
		Hero teamHero;
		int finalL;
		for (int i = 0; i < team.Length; ++i) {
			if (i == l1 && l1 != null)
				finalL = l2.Value;
			else if (i == l2 && l2 != null)
				finalL = l1.Value;
			else
				finalL = i;
			teamHero = team[finalL];
			enemyHero = opponent[i];

			float delta = teamHero.Power - enemyHero.Power;

			if (delta > 0) {
				score.Lines++;

				// Beating a dead hero sends the surplus power to the opposing player's health.
				// Bringing that health to zero counts as a victory and ends the scan.
				if (enemyHero.Health <= 0) {
					opponentHealth -= delta;
					if (opponentHealth <= 0) {
						score.Victory = true;
						break;
					}
				} else if (enemyHero.Health <= delta) {
					// For example, power 12 against 8 gives a delta of 4, which kills an enemy
					// hero with 3 health.
					score.Kills++;
				}

				// On a win, both heroes' special points count for the team; on a loss, both count
				// against it; on a tie, enemy points count for and team points against.
				if (teamHero.SpecialPoints > 0) {
					score.Specials += teamHero.SpecialPoints;
				}
				if (enemyHero.SpecialPoints > 0) {
					score.Specials += enemyHero.SpecialPoints;
				}
			} else if (delta < 0) {
				delta = -delta;
				score.Lines--;

				if (teamHero.Health <= 0) {
					teamHealth -= delta;
					if (teamHealth <= 0) {
						score.Defeat = true;
						break;
					}
				} else if (teamHero.Health <= delta) {
					score.Kills--;
				}

				if (teamHero.SpecialPoints > 0) {
					score.Specials -= teamHero.SpecialPoints;
				}
				if (enemyHero.SpecialPoints > 0) {
					score.Specials -= enemyHero.SpecialPoints;
				}
			} else {
				if (enemyHero.SpecialPoints > 0) {
					score.Specials += enemyHero.SpecialPoints;
				}
				if (teamHero.SpecialPoints > 0) {
					score.Specials -= teamHero.SpecialPoints;
				}
			}
		}

		return score;
	}

	/// <summary>
	/// Scores are compared in order: victory, then avoiding defeat, then kills, lines and specials.
	/// </summary>
	private class Score {
		public int Kills { get; set; }

		public bool Defeat { get; set; }

		public bool Victory { get; set; }

		public int Lines { get; set; }

		public int Specials { get; set; }

		public bool GreaterThan(Score score) {
			if (this.Victory && !score.Victory)
				return true;
			if (!this.Victory && score.Victory)
				return false;

			if (!this.Defeat && score.Defeat)
				return true;
			if (this.Defeat && !score.Defeat)
				return false;

			if (this.Kills != score.Kills)
				return this.Kills > score.Kills;

			if (this.Lines != score.Lines)
				return this.Lines > score.Lines;

			return this.Specials > score.Specials;
		}
	}
}
