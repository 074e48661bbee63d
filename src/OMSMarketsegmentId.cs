/*
 * Lists exchange market segment ids as plain ints; with no Flags attribute, each member names one
 * id rather than combinable bits. Spot ids often equal the futures id plus one, such as 2048 and
 * 2049.
 */
namespace FIX.Common 
{
	public enum OMSMarketSegmentId
	{
		OMS_NSE_EQ = 1,
		OMS_NSE_DERIVATIVE = 2,
		OMS_BSE_DERIVATIVE = 4,
		OMS_BSE_EQ = 8,
		OMS_MCX_FUT = 16,
		OMS_MCX_SPT = 32,
		OMS_NCDEX_FAO = 64,
		OMS_NCDEX_SPOT = 128,
		OMS_NSEL_FUT = 256,
		OMS_NSEL_SPOT = 257,
		OMS_BSECDX_FUT = 39320,
		OMS_BSECDX_SPOT = 39321,
		OMS_MCXSX_FUT = 1024,
		OMS_MCXSX_SPOT = 1025,
		OMS_NSX_FUT = 2048,
		OMS_NSX_SPOT = 2049,
		OMS_MSE_SPOT = 513,
		OMS_MSE_EQ = 512,
		OMS_MSE_FUT = 4096,
		OMS_DSE_SPOT = 8193,
		OMS_DSE_EQ = 8192,
		OMS_DSE_FUT = 39317,
		OMS_NMCE_FUT = 16384,
		OMS_NMCE_SPOT = 16385,
		OMS_UCX_FUT = 32768,
		OMS_UCXSPT = 32769,
		OMS_DGCX_FUT = 65536,
		OMS_DGCXSPT = 65537,
		OMS_SMX_FUT = 131072,
		OMS_SMXSPT = 131073,
		OMS_BFX_FUT = 262144,
		OMS_BFXSPT = 262145,
		OMS_GBOT = 2097152,
		OMS_GBOTCUR = 134217728,
		OMS_GBOTCFD = 268435451,
		OMS_ACEFUT = 8388608,
		OMS_ACESPT = 8388609,
		OMS_BSECURR = 268435456,
		OMS_DFMEQ =  524288,
		OMS_ADXEQ =  1048576,
		/// <summary>
		/// Zero is the default of this type, so an unassigned segment reads as OMS_BOTH.
		/// </summary>
		OMS_BOTH = 0,
		OMS_BSECOMM = 16384,
		MYRIS = 4194304
	}
}
