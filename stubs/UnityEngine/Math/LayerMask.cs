// Stand-in for UnityEngine.LayerMask (Unity engine, not available here): a bit mask of layers (bit n = layer n).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		public int value { get => m_Mask; }

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
	}
}
