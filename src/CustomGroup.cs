/*
 * Defines two inspector attributes. GroupBox tags a member with a group name, optional centering
 * and optional text, and records its position within that group. CenteredHeader only carries
 * header text.
 */
using System.Collections.Generic;
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
public class GroupBox : PropertyAttribute
{
	/// <summary>
	/// This is shared by every GroupBox instance and maps each group name to the last place handed
	/// out. The counter only grows, so places depend on the order in which attribute instances are
	/// constructed.
	/// </summary>
	public static Dictionary<string, int> groups = new Dictionary<string, int>();

	public string _group;
	public bool _center;
	public string _text;
	public int place;

	public GroupBox(string group, bool center, string text)
	{
		this._group = group;
		this._center = center;
		this._text = text;
		// The first attribute for a group gets place 0. For example, if group "A" has reached 1,
		// the next one reads 1 and takes 2.
		if (groups.ContainsKey(group))
		{
			place = groups[group] + 1;
		}
		else
		{
			place = 0;
		}
		groups[group] = place;
	}
	public GroupBox(string group, bool center)
	{
		this._group = group;
		this._center = center;
		if (groups.ContainsKey(group))
		{
			place = groups[group] + 1;
		}
		else
		{
			place = 0;
		}
		groups[group] = place;

	}
	public GroupBox(string group)
	{
		this._group = group;
		if (groups.ContainsKey(group))
		{
			place = groups[group] + 1;
		}
		else
		{
			place = 0;
		}
		groups[group] = place;
	}


}

[System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
public class CenteredHeader : PropertyAttribute
{
	public string _text;

	public CenteredHeader(string text)
	{
		this._text = text;
	}
}
