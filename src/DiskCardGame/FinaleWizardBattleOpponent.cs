/*
 * Opponent that never runs out of turns: whenever the current turn has no plan entry, it appends
 * one, giving odd turns a random card template and even turns an empty list. SwitchPhase swaps to
 * a second template set for all later generated turns. Template entries are card names passed to
 * CardLoader.GetCardByName, except the GEM_ID marker, which becomes one of three Mox cards at
 * random.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class FinaleWizardBattleOpponent : Opponent
	{
		protected override string BlueprintSubfolderName
		{
			get
			{
				return "Finale";
			}
		}

		public void SwitchPhase()
		{
			phase2 = true;
		}

		public override IEnumerator QueueNewCards(bool doTween = true, bool changeView = true)
		{
			// True when TurnPlan has no entry at index NumTurnsTaken; one entry is appended before
			// base.QueueNewCards reads that index.
			if (NumTurnsTaken > TurnPlan.Count - 1)
			{
				ExtendTurnPlan();
			}
			yield return base.QueueNewCards(doTween, changeView);
			yield break;
		}

		private void ExtendTurnPlan()
		{
			// With NumTurnsTaken 3 a template turn is added; with 4 an empty turn is added, so
			// cards arrive every other turn.
			if (NumTurnsTaken % 2 == 1)
			{
				List<List<string>> templates = phase2 ? turnTemplatesPhase2 : turnTemplates;
				// Random.Range with int arguments excludes the upper bound, so any template index
				// from 0 to Count - 1 can be picked.
				TurnPlan.Add(TemplateToTurn(templates[Random.Range(0, templates.Count)]));
				return;
			}
			TurnPlan.Add(new List<CardInfo>());
		}

		private List<CardInfo> TemplateToTurn(List<string> turnTemplate)
		{
			List<CardInfo> turn = new List<CardInfo>();
			foreach (string cardName in turnTemplate)
			{
				if (cardName == GEM_ID)
				{
					// Roughly equal thirds: above 0.66 gives Emerald, above 0.33 gives Ruby, and
					// the rest give Sapphire.
					float roll = Random.value;
					if (roll > 0.66f)
					{
						turn.Add(CardLoader.GetCardByName("MoxEmerald"));
					}
					else if (roll > 0.33f)
					{
						turn.Add(CardLoader.GetCardByName("MoxRuby"));
					}
					else
					{
						turn.Add(CardLoader.GetCardByName("MoxSapphire"));
					}
				}
				else
				{
					turn.Add(CardLoader.GetCardByName(cardName));
				}
			}
			return turn;
		}

		/// <summary>
		/// Set only by SwitchPhase and never cleared here.
		/// </summary>
		private bool phase2;

		private const string GEM_ID = "#GEM";

		private List<List<string>> turnTemplates = new List<List<string>>
		{
			new List<string>
			{
				"OrangeMage"
			},
			new List<string>
			{
				"OrangeMage"
			},
			new List<string>
			{
				"RubyGolem"
			},
			new List<string>
			{
				"JuniorSage"
			},
			new List<string>
			{
				"#GEM",
				"OrangeMage"
			},
			new List<string>
			{
				"#GEM",
				"JuniorSage"
			},
			new List<string>
			{
				"#GEM"
			}
		};

		private List<List<string>> turnTemplatesPhase2 = new List<List<string>>
		{
			new List<string>
			{
				"OrangeMage"
			},
			new List<string>
			{
				"GemFiend"
			},
			new List<string>
			{
				"#GEM",
				"OrangeMage"
			},
			new List<string>
			{
				"#GEM",
				"GemFiend"
			},
			new List<string>
			{
				"#GEM"
			},
			new List<string>
			{
				"#GEM",
				"#GEM"
			}
		};
	}
}
