/*
 * Holds the data for one human figure as a serializable adaptivity item: its colour, spawn
 * position, speed and text-hiding threshold are saved, while the scene Transform and Mesh are
 * excluded and must be set again after deserialization. Each field is wrapped by a plain property.
 */
using System;
using UnityEngine;

[Serializable]
public class AdaptivityHuman : AdaptivityCore.AdaptivityItem
{
	public enum HumanColors
	{
		RED,
		YELLOW,
		GREEN,
		DARK_BLUE,
		LIGHT_BLUE
	}

	[SerializeField]
	private HumanColors color;
	[SerializeField]
	private SerializableVector3 spawnPosition;
	/// <summary>
	/// Left out of serialization, so a deserialized item has no transform until one is assigned.
	/// </summary>
	[NonSerialized]
    Transform reference;

	[SerializeField]
	private float speed;

	[NonSerialized]
    Mesh mesh;

	[SerializeField]
	private float hideDistanceTextThreshold;

	/// <summary>
	/// The stored field is a SerializableVector3, so both accessors rely on conversions between it
	/// and Vector3.
	/// </summary>
	public Vector3 SpawnPosition
	{
		get
		{
			return spawnPosition;
		}
		set
		{
			spawnPosition = value;
		}
	}

	public Transform Reference
	{
		get
		{
			return reference;
		}
		set
		{
			reference = value;
		}
	}

	public float Speed
	{
		get
		{
			return speed;
		}
		set
		{
			speed = value;
		}
	}

	public Mesh Mesh
	{
		get
		{
			return mesh;
		}
		set
		{
			mesh = value;
		}
	}

	public HumanColors Color
	{
		get
		{
			return color;
		}
		set
		{
			color = value;
		}
	}

	public float HideDistanceTextThreshold
	{
		get
		{
			return hideDistanceTextThreshold;
		}
		set
		{
			hideDistanceTextThreshold = value;
		}
	}
}
