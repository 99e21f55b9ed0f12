/*
 * Root exception for prank gameplay errors, built with or without a message.
 */
using System;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Exception
{
	public class PrankGameplayException : System.Exception
	{
		public PrankGameplayException()
		{
		}

		public PrankGameplayException(string s) : base(s)
		{
		}
	}
}
