/*
 * Carries the outcome of an advertisement: whether it was shown and watched.
 */
using System;

public class AdvertisingFinishedEventArgs : EventArgs
{
	public bool DidWatch { get; set; }
	public bool DidShow { get; set; }
}
