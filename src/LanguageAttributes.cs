/*
 * Holds one language record's fields and maps the generic primary-key calls onto IDLanguage, so
 * base-class code can read or set the key without knowing the field.
 */
using System;
using System.Data.SqlClient;

// Languages

[Serializable]
public class LanguageAttributes : Quaretix.ValleTra.MicroCore.ISObjectBaseWithSettingAttributes
{
	public override int GetPrimaryKey()
	{
		return IDLanguage;
	}

	public override void SetPrimaryKey(int Value)
	{
		IDLanguage = Value;
	}

	/// <summary>
	/// Numeric IDs start at int.MinValue until assigned.
	/// </summary>
	public	int		IDLanguage = int.MinValue;			// primary key
	public	string	Name = string.Empty;				// Nazev
	public	int		IDCurrency = int.MinValue;			// Menova jednotka
	public	int		IDParentLanguage = int.MinValue;	// Nadrazeny jazyk
	public	bool	IsDefault = false;					// Defaultni jazyk?
}
