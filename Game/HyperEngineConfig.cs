/*
 * Editor-creatable asset that holds the base game configuration and a remote config URL, exposing
 * both read-only. FullPath joins "Resources/" with Filename.
 */
using Assets.Core.HyperEngine.Scripts.Engine.Config;
using UnityEngine;

[CreateAssetMenu(fileName = "New hyper engine configuration", menuName = "Hyper Engine/Hyper Engine configuration file", order = 0)]
public class HyperEngineConfig : ScriptableObject
{
	public const string Filename = "Hyper Engine Config";
	public const string FullPath = "Resources/" + Filename;

	[SerializeField] private BaseGameConfiguration _configuration;
	[SerializeField] private string _remoteConfigUrl;

	public string RemoteConfigUrl => _remoteConfigUrl;

	public BaseGameConfiguration Configuration => _configuration;
}
