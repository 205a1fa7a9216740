/*
 * Holds one language-specific text row of a product base: its name, keywords, descriptions, page
 * texts and ten free text slots. IDRow serves as the row's primary key. IsEmpty reports whether
 * any of the row's text content has been filled in.
 */
namespace Quaretix.ValleTra.MicroCore.Catalogue.Products
{
    using System;
    using Quaretix.ValleTra.MicroCore.Bases;

    [Serializable]
    public class ProductBaseLangAttrsAttributes : BaseAttributes
	{
		/// <summary>
		/// The key is IDRow, the row's own ID, rather than the product base or language ID.
		/// </summary>
		public override int GetPrimaryKey()
		{
			return this.IDRow;
		}
		public override void SetPrimaryKey(int Value)
		{
			this.IDRow = Value;
		}

		public int IDRow = int.MinValue;
		public string Name = String.Empty;
		public string Keywords = String.Empty;
		public string Description = String.Empty;
		public string EnhancedDescription = String.Empty;
		/// <summary>
		/// The language and product base IDs start at Int32.MinValue until they are assigned.
		/// </summary>
		public int IDLanguage = Int32.MinValue;
        public int IDProductBase = Int32.MinValue;

        public string FriendlyName = String.Empty;
        public string AutoFriendlyName = String.Empty;
        public string Title = String.Empty;
        public string PageDescription = String.Empty;

		public string Text1 = String.Empty;
		public string Text2 = String.Empty;
		public string Text3 = String.Empty;
		public string Text4 = String.Empty;
		public string Text5 = String.Empty;
		public string Text6 = String.Empty;
		public string Text7 = String.Empty;
		public string Text8 = String.Empty;
		public string Text9 = String.Empty;
		public string Text10 = String.Empty;
		
		public bool Disabled = false;
        
		public string EnhancedName = String.Empty;
		public string OldUrl = String.Empty;

		/// <summary>
		/// Returns true only when all nineteen listed text fields are null or empty.
		/// AutoFriendlyName, Disabled and the ID fields are not checked. For example, a row with
		/// only AutoFriendlyName = "x" still counts as empty, while a row with only Text7 set does
		/// not.
		/// </summary>
		public bool IsEmpty()
		{
			return String.IsNullOrEmpty(this.Name) && 
				String.IsNullOrEmpty(this.Keywords) && 
				String.IsNullOrEmpty(this.Description) && 
				String.IsNullOrEmpty(this.EnhancedDescription) && 
				String.IsNullOrEmpty(this.FriendlyName) && 
				String.IsNullOrEmpty(this.Title) && 
				String.IsNullOrEmpty(this.PageDescription) && 
				String.IsNullOrEmpty(this.Text1) && 
				String.IsNullOrEmpty(this.Text2) && 
				String.IsNullOrEmpty(this.Text3) && 
				String.IsNullOrEmpty(this.Text4) && 
				String.IsNullOrEmpty(this.Text5) && 
				String.IsNullOrEmpty(this.Text6) && 
				String.IsNullOrEmpty(this.Text7) && 
				String.IsNullOrEmpty(this.Text8) && 
				String.IsNullOrEmpty(this.Text9) && 
				String.IsNullOrEmpty(this.Text10) && 
				String.IsNullOrEmpty(this.OldUrl) &&
				String.IsNullOrEmpty(this.EnhancedName);
		}
	}
}
