/*
 * Picks the backend URL the client connects to. SelectServer maps the build's environment to a
 * server type, uses ServerSelector.server instead when that type is localhost, looks the type up
 * in ServerTypeToUrlMap and stores the URL in SelectedServerUrl, throwing when no entry exists.
 * GetServerCode turns the stored SelectedServerType into a short label. Both values are static and
 * outlive any one instance, so ResetStaticVariables returns them to null and localhost.
 */
using UnityEngine;
using System.Collections.Generic;
using online.client.bootstrap;

// Use this class to select the server based on the desired selection made
// in the EnvironmentTypes class.
public partial class ServerSelector : MonoBehaviour {
    /// <summary>
    /// Null until SelectServer succeeds; only SelectServer and ResetStaticVariables assign it.
    /// </summary>
    public static string SelectedServerUrl { get; private set; }

	/// <summary>
	/// Localhost is also the value GetServerTypeFromEnvironment falls back to, so after a reset
	/// GetServerCode returns "L".
	/// </summary>
	public static void ResetStaticVariables(){
		SelectedServerUrl = null;
		SelectedServerType = ServerUrlsEnum.localhost;
	}

	//This map specifies all the server URLs that the client can use,
	// by server type.
	public static readonly Dictionary<int, string> ServerTypeToUrlMap 
		= new Dictionary<int, string>
	{
		{(int)ServerUrlsEnum.localhost,AuthenticationClient.FakeJSON + "http://localhost:8080/blackcomb-backend-service"},
		{(int)ServerUrlsEnum.janimacdev,AuthenticationClient.FakeJSON + "http://blackcomb-devbox1.example/blackcomb-backend-service"},
		{(int)ServerUrlsEnum.janipcdev,AuthenticationClient.FakeJSON + "http://blackcomb-devbox2.example/blackcomb-backend-service"},
		{(int)ServerUrlsEnum.lawriedev,AuthenticationClient.FakeJSON + "http://blackcomb-devbox3.example/blackcomb-backend-service"},	
		{(int)ServerUrlsEnum.joycedev,AuthenticationClient.FakeJSON + "http://blackcomb-devbox4.example/blackcomb-backend-service"},	
		{(int)ServerUrlsEnum.nickdev,AuthenticationClient.FakeJSON + "http://blackcomb-devbox5.example/blackcomb-backend-service"},	
		{(int)ServerUrlsEnum.igordev,AuthenticationClient.FakeJSON + "http://blackcomb-devbox6.example/blackcomb-backend-service"},	
		{(int)ServerUrlsEnum.podev,AuthenticationClient.FakeJSON + "http://blackcomb-devbox7.example/blackcomb-backend-service"},	
		{(int)ServerUrlsEnum.romandev,AuthenticationClient.FakeJSON + "http://blackcomb-devbox8.example/blackcomb-backend-service"},	
		{(int)ServerUrlsEnum.rightscaledev,AuthenticationClient.FakeJSON + "http://blackcomb-dev1.example/blackcomb-backend-service"},	
		{(int)ServerUrlsEnum.rightscalestaging,AuthenticationClient.FakeJSON + "http://blackcomb-staging.example/blackcomb-backend-service"},	
		{(int)ServerUrlsEnum.rightscalecontent,AuthenticationClient.FakeJSON + "http://blackcomb-content.example/blackcomb-backend-service"},	
		{(int)ServerUrlsEnum.rightscaletest1,AuthenticationClient.FakeJSON + "http://blackcomb-test1.example/blackcomb-backend-service"},	
		{(int)ServerUrlsEnum.rightscaletest2,AuthenticationClient.FakeJSON + "http://blackcomb-test2.example/blackcomb-backend-service"},	
		{(int)ServerUrlsEnum.rightscaletest3,AuthenticationClient.FakeJSON + "http://blackcomb-test3.example/blackcomb-backend-service"},	
		{(int)ServerUrlsEnum.rightscaleload,AuthenticationClient.FakeJSON + "http://blackcomb-load.example/blackcomb-backend-service"},	
		{(int)ServerUrlsEnum.rightscaleliveops,AuthenticationClient.FakeJSON + "http://blackcomb-liveops.example/blackcomb-backend-service"},	
		{(int)ServerUrlsEnum.rightscaleprod,AuthenticationClient.FakeJSON + "http://blackcomb-p1.example/blackcomb-backend-service"},	
		{(int)ServerUrlsEnum.rightscaleprod2,AuthenticationClient.FakeJSON + "http://blackcomb-p2.example/blackcomb-backend-service"},	
		{(int)ServerUrlsEnum.rightscaleprod3,AuthenticationClient.FakeJSON + "http://blackcomb-p3.example/blackcomb-backend-service"},	
	};

    /// <summary>
    /// Each listed environment maps to exactly one server type; any other environment value yields
    /// localhost, which SelectServer treats as a signal to use ServerSelector.server.
    /// </summary>
    private ServerSelector.ServerUrlsEnum GetServerTypeFromEnvironment()
    {
        switch (EnvironmentTypes.ForThisBuild)
        {
            case EnvironmentType.Dev:
                return ServerSelector.ServerUrlsEnum.rightscaledev;
            case EnvironmentType.Staging:
                return ServerSelector.ServerUrlsEnum.rightscalestaging;
            case EnvironmentType.Content:
                return ServerSelector.ServerUrlsEnum.rightscalecontent;
            case EnvironmentType.Test1:
                return ServerSelector.ServerUrlsEnum.rightscaletest1;
            case EnvironmentType.Test2:
                return ServerSelector.ServerUrlsEnum.rightscaletest2;
            case EnvironmentType.Test3:
                return ServerSelector.ServerUrlsEnum.rightscaletest3;
            case EnvironmentType.Liveops:
                return ServerSelector.ServerUrlsEnum.rightscaleliveops;
            case EnvironmentType.Load:
                return ServerSelector.ServerUrlsEnum.rightscaleload;
            case EnvironmentType.Prod:
                return ServerSelector.ServerUrlsEnum.rightscaleprod;
            case EnvironmentType.Prod2:
                return ServerSelector.ServerUrlsEnum.rightscaleprod2;
            case EnvironmentType.Prod3:
                return ServerSelector.ServerUrlsEnum.rightscaleprod3;
            case EnvironmentType.janiMacDev:
                return ServerSelector.ServerUrlsEnum.janimacdev;
            case EnvironmentType.janiPcDev:
                return ServerSelector.ServerUrlsEnum.janipcdev;
            case EnvironmentType.lawrieDev:
                return ServerSelector.ServerUrlsEnum.lawriedev;
            case EnvironmentType.joyceDev:
                return ServerSelector.ServerUrlsEnum.joycedev;			
            case EnvironmentType.nickDev:
                return ServerSelector.ServerUrlsEnum.nickdev;
            case EnvironmentType.igorDev:
                return ServerSelector.ServerUrlsEnum.igordev;
            case EnvironmentType.poDev:
              return ServerSelector.ServerUrlsEnum.podev;
            case EnvironmentType.romanDev:
              return ServerSelector.ServerUrlsEnum.romandev;     
			// Environments not listed above, including any added later to EnvironmentType, land
			// here.
			default:
                return ServerSelector.ServerUrlsEnum.localhost;
        }
    }

    /// <summary>
    /// Example: a Staging build gives rightscalestaging, which is not localhost, so the staging
    /// entry of the map is stored; an unlisted environment gives localhost, so
    /// ServerSelector.server decides, and if that is also localhost the localhost entry is used.
    /// </summary>
    public void SelectServer()
    {
        SelectedServerType = this.GetServerTypeFromEnvironment();
        // A build-derived type other than localhost always wins over ServerSelector.server.
        if (SelectedServerType == ServerUrlsEnum.localhost)
            SelectedServerType = ServerSelector.server;

        string str;
        // The map is keyed by the enum cast to int. Every type the switch above returns has an
        // entry, so this lookup can fail only for a value taken from ServerSelector.server. The
        // stored URL keeps the AuthenticationClient.FakeJSON prefix that every map entry carries.
        if (!ServerSelector.ServerTypeToUrlMap.TryGetValue((int)SelectedServerType, out str))
        {
            // The message names the failing type through the enum's string form.
            throw new System.Exception("UrlSelector could not locate a URL for server type " + SelectedServerType);
        }
        ServerSelector.SelectedServerUrl = str;
    }

	/// <summary>
	/// Reads SelectedServerType as SelectServer or ResetStaticVariables last left it, so calling
	/// this before SelectServer gives "L". Codes are not unique: the first two per-machine types
	/// both return "J", so a code alone cannot always identify the server.
	/// </summary>
	public static string GetServerCode(){
		switch (SelectedServerType) {
			case ServerSelector.ServerUrlsEnum.localhost:
				return "L";
			case ServerSelector.ServerUrlsEnum.janimacdev:
				return "J";
			case ServerSelector.ServerUrlsEnum.janipcdev:
				return "J";
			case ServerSelector.ServerUrlsEnum.lawriedev:
				return "LL";
			case ServerSelector.ServerUrlsEnum.joycedev:
				return "JN";
			case ServerSelector.ServerUrlsEnum.nickdev:
				return "N";
			case ServerSelector.ServerUrlsEnum.igordev:
				return "I";
			case ServerSelector.ServerUrlsEnum.podev:
				return "PT";
			case ServerSelector.ServerUrlsEnum.romandev:
				return "R";
			case ServerSelector.ServerUrlsEnum.rightscaledev:
				return "D";
			case ServerSelector.ServerUrlsEnum.rightscalestaging:
				return "S";
			case ServerSelector.ServerUrlsEnum.rightscalecontent:
				return "C";
			case ServerSelector.ServerUrlsEnum.rightscaletest1:
				return "T1";
			case ServerSelector.ServerUrlsEnum.rightscaletest2:
				return "T2";
			case ServerSelector.ServerUrlsEnum.rightscaletest3:
				return "T3";
			case ServerSelector.ServerUrlsEnum.rightscaleload:
				return "LT";
			case ServerSelector.ServerUrlsEnum.rightscaleliveops:
				return "LO";
			case ServerSelector.ServerUrlsEnum.rightscaleprod:
				return "P";
			case ServerSelector.ServerUrlsEnum.rightscaleprod2:
				return "P2";
			case ServerSelector.ServerUrlsEnum.rightscaleprod3:
				return "P3";
			default:
				// Reached only for enum values without a case above, returning the enum member's
				// name as the code.
				return SelectedServerType.ToString();
		}
	}
}
