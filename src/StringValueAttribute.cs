/*
 * Defines an attribute that carries one string. It can be applied once to a field, is not
 * inherited, and gets its value from the constructor.
 */
using System;

// Create a custom attribute to mark the String Values.

[AttributeUsage(AttributeTargets.Field, Inherited=false, AllowMultiple=false)]
public class StringValueAttribute : System.Attribute
{
	/// <summary>
	/// Empty until the constructor sets it.
	/// </summary>
	private string strValue = String.Empty;
	
	public string StringValue
	{
		get
		{
			return strValue;
		}
		protected set
		{
			strValue = value;
		}
	}
	public StringValueAttribute(string value)
	{
		StringValue = value;
	}
}
