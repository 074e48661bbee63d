/*
 * Marks a property with display settings: the text to show, whether it is ignored or hidden,
 * whether it is nested and under which parent type, its position, and a sort setting. Attributes
 * are ordered by Position and are compared for equality by IgnoreStatus alone.
 */
using System;
using System.Reflection;

namespace FIX.Common
{
	/// <summary>
	/// Allowed only on properties, and not inherited by overriding properties in derived classes.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property,
		Inherited = false)]
	public class PropertyUsageAttribute : Attribute, IComparable
	{
        private string m_DisplayText = null;
		private bool m_IgnoreStatus = false;
		private bool m_IsNested = false;
		private Type m_ParentType = null;
        
        /// <summary>
        /// Sorting technique
        /// </summary>
        private int m_SortTechnique = -1;
        public int SortTechnique
        {
            get
            {
                return m_SortTechnique;
            }
            set
            {
                m_SortTechnique = value;
            }
        }

		public string DisplayText
		{
			get{return m_DisplayText;}
			set{m_DisplayText = value;}
		}
		/// <summary>
		/// Stays -1 until set, so a property left without a position sorts before any property
		/// given a position of 0 or more.
		/// </summary>
		private int m_Position = -1;
		public int Position
		{
			get{return m_Position;}
			set{m_Position = value;}
		}

		public bool IgnoreStatus
		{
			get
			{	
				return m_IgnoreStatus;
			}
			set
			{
				m_IgnoreStatus = value;
			}
		}

        private bool m_Hidden = false;
        
        public bool Hidden
        {
            get
            {
                return m_Hidden;
            }
            set
            {
                m_Hidden = value;
            }
        }



		public bool IsNested
		{
			get
			{
				return m_IsNested;
			}
			set
			{
				m_IsNested = value;
			}
		}

		public Type ParentType
		{
			get
			{
				return m_ParentType;
			}
			set
			{
				m_ParentType = value;
			}
		}

		public PropertyUsageAttribute() : base()
		{
		}

		public PropertyUsageAttribute(string displayText) : base()
		{
			DisplayText = displayText;
		}
        public PropertyUsageAttribute(bool ignoreStatus) : base()
        {
            this.IgnoreStatus = ignoreStatus;
        }

        public PropertyUsageAttribute(bool ignoreStatus, bool hide)
            : base()
        {
            this.IgnoreStatus = ignoreStatus;
            this.m_Hidden = hide;
        }


		public PropertyUsageAttribute(bool ignoreStatus, string displayText) : base()
		{
			IgnoreStatus = ignoreStatus;
			DisplayText = displayText;
		}

		public string FetchTextToDisplay(PropertyInfo member)
		{
			// Only null falls back to the property name. An empty DisplayText is returned as an
			// empty string.
			if(DisplayText != null)
			{
				return DisplayText;
			}
			return member.Name;
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			if(obj is PropertyUsageAttribute)
			{
				PropertyUsageAttribute p = obj as PropertyUsageAttribute;
				// Example: Position 2 against 5 gives -1, 5 against 2 gives 1, and equal positions
				// give 0.
				if(Position == p.Position)
					return 0;
				else
				{
					if(Position < p.Position)
						return -1;
					return 1;
				}
			}
			// Any other object, including null, counts as greater, so this attribute sorts before
			// it.
			return -1;
		}
		public override bool Equals(object obj)
		{
			PropertyUsageAttribute other = obj as PropertyUsageAttribute;
			// Only IgnoreStatus is compared, so two attributes with different DisplayText or
			// Position are still equal when their IgnoreStatus values match.
			if(other != null && IgnoreStatus == other.IgnoreStatus)
				return true;
			return false;
		}
		public override int GetHashCode()
		{
			return IgnoreStatus.GetHashCode();
		}


		#endregion
	}
}
