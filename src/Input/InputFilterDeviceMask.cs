/*
 * Device bits; AllDevices, 0xf, is Keyboard, Mouse, Gamepad and Touch combined.
 */
using System;

namespace Cyrotor.Mercury.Input
{
	[Flags]
	public enum InputFilterDeviceMask
	{
		None = 0x0,
		Keyboard = 0x1,
		Mouse = 0x2,
		Gamepad = 0x4,
		Touch = 0x8,
		AllDevices = 0xf
	}
}
