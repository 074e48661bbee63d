/*
 * Declares two ways to push UIChannelEventArgs: general sends and status sends.
 */
namespace FIX.Common
{
	public interface IUIChannel
	{
		void Send(UIChannelEventArgs e) ;
		void SendStatus(UIChannelEventArgs e) ;
	}
}
