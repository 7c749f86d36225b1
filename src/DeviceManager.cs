/*
 * Keeps device identifiers in one component. Awake stores the scene's instance, and Instance
 * creates one on a new GameObject if none exists yet. DeviceId stays empty until Init copies
 * SystemInfo.deviceUniqueIdentifier into it, so Init must run before the id is read.
 */
using UnityEngine;

public class DeviceManager : MonoBehaviour
{
	private static DeviceManager _instance = null;

	private string _deviceId = string.Empty;

	private string _deviceIdfa = string.Empty;

	private DeviceManager()
	{
	}

	private void Start()
	{
	}

	public void Init()
	{
		Debug.LogWarning("torlatia debug:deviece init");
		_deviceId = SystemInfo.deviceUniqueIdentifier;
	}

	private void DeviceUUID(string id)
	{
	}

	private void GetIDFA(string id)
	{
	}

	private void VersionCode(string versionCode)
	{
	}

	private void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Returns the component set in Awake. Before that, it makes one on a new GameObject.
	/// </summary>
	public static DeviceManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// A component made here also runs Awake, which stores the same object.
				_instance = new GameObject("DeviceManager").AddComponent<DeviceManager>();
			}
			return _instance;
		}
	}

	public string DeviceId
	{
		get
		{
			return _deviceId;
		}
		set
		{
			_deviceId = value;
		}
	}

	public string DeviceIDFA
	{
		get
		{
			return string.Empty;
		}
		set
		{
			_deviceIdfa = value;
		}
	}
}
