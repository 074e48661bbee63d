/*
 * Static entry point that forwards display text and objects to whatever IUIChannel is assigned to
 * Instance.Publish, wrapping each in a UIChannelEventArgs. Every send does nothing while Publish
 * is null.
 */
using System.Data.SqlClient;
using System.Runtime.Remoting.Messaging;
using System.Messaging;

namespace FIX.Common
{
	public class UIChannel
	{
		public IUIChannel Publish;

		public static UIChannel Instance = new UIChannel();

		public static void Send(string displayString)
		{
			if (Instance.Publish == null)
			{
				return;
			}
			// The args are stamped with the current time when they are created here.
			Instance.Publish.Send(UIChannelEventArgs.New(displayString));
		}

		public static void Send(string displayString, bool appendTime)
		{
			if (Instance.Publish == null)
			{
				return;
			}
			Instance.Publish.Send(UIChannelEventArgs.New(displayString, appendTime));
		}

		public static void Send(object obj, string displayString)
		{
			if (Instance.Publish == null)
			{
				return;
			}
			Instance.Publish.Send(UIChannelEventArgs.New(obj,displayString));
		}

		public static void SendStatus(string[] displayString)
		{
			if(Instance.Publish == null)
			{
				return;
			}
			// Status arrays go through SendStatus rather than Send.
			Instance.Publish.SendStatus(UIChannelEventArgs.New(displayString));
		}
	}
}
