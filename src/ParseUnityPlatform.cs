/*
 * Supplies the Parse SDK with the app's identity, storage root and exit event, all taken from
 * Unity's Application data. Both version strings report Application.version, and ProcessExit
 * subscribers attach straight to Application.quitting.
 */
using System;
using System.IO;
using UnityEngine;
using Parse;

public class ParseUnityPlatform : IParseTargetPlatform
{
	public event Action ProcessExit
	{
		add
		{
			Application.quitting += value;
		}
		remove
		{
			Application.quitting -= value;
		}
	}

	public string BuildVersion
	{
		get
		{
			return Application.version;
		}
	}

	public string DisplayVersion
	{
		get
		{
			return Application.version;
		}
	}

	public string Identifier
	{
		get
		{
			return AppDomain.CurrentDomain.FriendlyName;
		}
	}

	public string Name
	{
		get
		{
			return Application.productName;
		}
	}

	public string CompanyName
	{
		get
		{
			return Application.companyName;
		}
	}

	public string BasePath
	{
		get
		{
			return Application.persistentDataPath;
		}
	}

	public string GetRelativeStorageFallbackPath(bool isFallback, string identifier)
	{
		// Fallback gives Parse/_fallback/<random int>.cachefile, a new name on each call.
		// Otherwise it gives Parse/_global/<identifier>.cachefile, joined with the platform
		// separator.
		return Path.Combine("Parse", isFallback ? "_fallback" : "_global", (isFallback ? new System.Random().Next().ToString() : identifier) + ".cachefile");
	}
}
