/*
 * Drives three gem lights through their emission colour, and swaps a gem to a white-emission
 * material when it is given the invalid colour. The public setters build a full colour list and
 * pass it to SetGemColors. SetGemColors skips gems whose colour is unchanged and either applies
 * the new colour at once or animates it in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class GemsModule : ManagedBehaviour
	{
		[ColorUsage(true, true)]
		public Color highlightedGemColor;

		[ColorUsage(true, true)]
		public Color invalidGemColor;

		[ColorUsage(true, true)]
		public Color darkGemColor;

		[ColorUsage(true, true)]
		public Color baseGemColor;

		[SerializeField]
		private List<Renderer> gemRenderers;

		[SerializeField]
		private Material defaultMat;

		[SerializeField]
		private Material whiteEmissionMat;

		public void SetAllGemsOn(bool on, bool immediate = false)
		{
			Color newColor = ((!on) ? darkGemColor : baseGemColor);
			List<Color> list = new List<Color>();
			list.Add(newColor);
			list.Add(newColor);
			list.Add(newColor);
			SetGemColors(list, immediate);
		}

		public void SetGemOn(GemType gem, bool on, bool immediate = false)
		{
			List<Color> list = new List<Color>();
			// Only three colours are built, so SetGemColors needs gemRenderers to hold at most
			// three entries. Gems other than the target keep their current emission colour.
			for (int i = 0; i < 3; i++)
			{
				if (i == (int)gem)
				{
					list.Add((!on) ? darkGemColor : baseGemColor);
				}
				else
				{
					list.Add(gemRenderers[i].material.GetColor("_EmissionColor"));
				}
			}
			SetGemColors(list, immediate);
		}

		public void SetGemColors(List<Color> colors, bool immediate = false)
		{
			for (int i = 0; i < gemRenderers.Count; i++)
			{
				Renderer gem = gemRenderers[i];
				Color color = gem.material.GetColor("_EmissionColor");
				Color newColor = color;
				newColor = colors[i];
				if (color == newColor)
				{
					continue;
				}
				Action turnGemOn = delegate
				{
					SetGemColor(gem, newColor);
				};
				if (immediate)
				{
					turnGemOn();
					continue;
				}
				Action turnGemOff = delegate
				{
					SetGemColor(gem, darkGemColor);
				};
				// Non-immediate changes flicker between dark and the new colour.
				CustomCoroutine.FlickerSequence(turnGemOn, turnGemOff, startOn: false, endOn: true, 0.05f, 2);
			}
		}

		private void SetGemColor(Renderer r, Color c)
		{
			// The invalid colour uses the white-emission material and any other colour uses the
			// default one. The material is reassigned only when it differs.
			Material material = ((!(c == invalidGemColor)) ? defaultMat : whiteEmissionMat);
			if (material != r.material)
			{
				r.material = material;
			}
			r.material.SetColor("_EmissionColor", c);
		}
	}
}
