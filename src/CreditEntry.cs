/*
 * Holds one line of the credits list: either a name with a title and an optional link, or a
 * heading. Odin HideIf attributes control which fields appear in the inspector.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;

[Serializable]
public class CreditEntry
{
	public CreditEntry(string name, string title, string link = "")
	{
		this.name = name;
		this.title = title;
		this.link = link;
	}

	/// <summary>
	/// Heading form: title and link keep their empty-string defaults.
	/// </summary>
	public CreditEntry(string name, bool isTitle)
	{
		this.name = name;
		this.isTitle = isTitle;
	}

	/// <summary>
	/// When set, the inspector hides every other field; fullScreen also hides link, isTitle and
	/// both condensed flags.
	/// </summary>
	public bool empty;

	[HideIf("empty", true)]
	public bool fullScreen;

	[HideIf("empty", true)]
	public string name = "";

	[HideIf("empty", true)]
	public string title = "";

	[HideIf("@fullScreen || empty", true)]
	public string link = "";

	[HideIf("@fullScreen || empty", true)]
	public bool isTitle;

	[HideIf("@fullScreen || empty", true)]
	public bool startCondensed;

	[HideIf("@fullScreen || empty", true)]
	public bool endCondensed;
}
