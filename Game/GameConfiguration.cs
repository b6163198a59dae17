/*
 * Scene component that stores itself as the static instance and persists across scene loads. It
 * copies its inspector debug flag into the static DebugMode, shows the logger object only in debug
 * mode, optionally starts notifications, and sets the frame rate target to 60.
 */
using UnityEngine;

public class GameConfiguration : MonoBehaviour
{
	public static GameConfiguration instance;

	[SerializeField]
	private bool _debugMode;
	[SerializeField]
	private GameObject _SRLogger;
	[SerializeField]
	private bool _useNotifications = true;

	public static bool DebugMode;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		DebugMode = _debugMode;
		_SRLogger.SetActive(DebugMode);
		
		if (_useNotifications)
			NotificationManager.Initialize();
	}
	
	private void Start() 
	{
		Application.targetFrameRate = 60;
	}
}
