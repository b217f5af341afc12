using System;
using UnityEngine;

namespace RalneRio
{
	/// <summary>
	/// A shader property that the shader manager sets on the materials it looks after: its name, its kind and the
	/// value of that kind.
	/// </summary>
	[Serializable]
	public class MaterialParameter
	{
		public enum ParameterType
		{
			Color,
			Float,
			Int,
			Texture,
			TextureOffset,
			TextureScale,
			Vector
		}

		public string name;
		public ParameterType type;

		public Color colorValue = Color.white;
		public float floatValue;
		public int intValue;
		public Texture textureValue;
		public Vector2 textureOffsetValue = Vector2.zero;
		public Vector2 textureScaleValue = Vector2.one;
		public Vector4 vectorValue;

		public void UpdateMaterial(Material mat)
		{
			if (mat == null || string.IsNullOrEmpty(name))
			{
				return;
			}

			switch (type)
			{
			case ParameterType.Color:
				mat.SetColor(name, colorValue);
				break;
			case ParameterType.Float:
				mat.SetFloat(name, floatValue);
				break;
			case ParameterType.Int:
				mat.SetInt(name, intValue);
				break;
			case ParameterType.Texture:
				mat.SetTexture(name, textureValue);
				break;
			case ParameterType.TextureOffset:
				// The texture's _ST vector holds its scale (x, y) and offset (z, w).
				mat.SetVector(name + "_ST", new Vector4(textureScaleValue.x, textureScaleValue.y, textureOffsetValue.x, textureOffsetValue.y));
				break;
			case ParameterType.TextureScale:
				mat.SetTextureScale(name, textureScaleValue);
				break;
			case ParameterType.Vector:
				mat.SetVector(name, vectorValue);
				break;
			}
		}
	}
}
