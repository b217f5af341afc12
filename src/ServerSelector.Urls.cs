/*
 * Names the servers a build can connect to; server holds the local build's pick, and
 * SelectedServerType can be set only inside ServerSelector.
 */
using UnityEngine;

public partial class ServerSelector
{
	public enum ServerUrlsEnum
	{
		localhost,
		janimacdev,
		janipcdev,
		lawriedev,
		joycedev,
		nickdev,
		igordev,
		podev,
		romandev,
		rightscaledev,
		rightscalestaging,
		rightscalecontent,
		rightscaletest1,
		rightscaletest2,
		rightscaletest3,
		rightscaleload,
		rightscaleliveops,
		rightscaleprod,
		rightscaleprod2,
		rightscaleprod3,
	}

	// The server picked for local builds.
	public static ServerUrlsEnum server = ServerUrlsEnum.localhost;

	public static ServerUrlsEnum SelectedServerType { get; private set; }
}
