/*
 * Declares callbacks: Receive takes one object; RaiseEvent passes a sender and typed data.
 */
namespace FIX.Common
{
	public delegate void Receive(object message);
	public delegate void RaiseEvent<U,T>(object sender, T data);
}
