/*
 * Declares two performance categories stored as short: TECHNICAL 0, BUSINESS 1.
 */
using System.Security;
using System.Security.Principal ;

namespace FIX.Common
{
	public enum PerformanceCategoryType : short { TECHNICAL, BUSINESS } ;
}
