// Stand-in for the game's server: the routes it answers, read from the game's own request classes ([RhRoute]) and
// the response types that the game's clients pair with them (CreatePostServiceRequest<TReq, TResp> and the like).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using online.common;

namespace StandInServer
{
	public class Route
	{
		public string Method;
		public string Path;
		public Regex Pattern;
		public Type RequestType;
		public Type ResponseType;
	}

	public static class RouteTable
	{
		public static List<Route> Build(Assembly game)
		{
			Dictionary<Type, Type> responses = PairedResponses(game);
			List<Route> routes = new List<Route>();
			foreach (Type type in SafeTypes(game))
			{
				RhRoute route = type.GetCustomAttribute<RhRoute>();
				if (route == null || route.IsExternalCall)
				{
					continue;
				}
				Type response;
				if (!responses.TryGetValue(type, out response))
				{
					response = game.GetType(Regex.Replace(type.FullName, "Request$", "Response"));
				}
				routes.Add(new Route
				{
					Method = route.Method.ToUpperInvariant(),
					Path = route.Path,
					// A {token} of the path is captured under its name, for the request's member of that name.
					Pattern = new Regex("^" + Regex.Replace(Regex.Escape(route.Path), @"\\\{([^}]*)}",
						m => Regex.IsMatch(m.Groups[1].Value, @"^[A-Za-z_]\w*$") ? "(?<" + m.Groups[1].Value + ">[^/]+)" : "[^/]+") + "$"),
					RequestType = type,
					ResponseType = response
				});
			}
			return routes;
		}

		private static IEnumerable<Type> SafeTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}

		// Reads the game's IL for calls to the request factories' generic methods and keeps their type arguments.
		private static Dictionary<Type, Type> PairedResponses(Assembly game)
		{
			Dictionary<Type, Type> pairs = new Dictionary<Type, Type>();
			const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
			foreach (Type type in SafeTypes(game))
			{
				foreach (MethodBase method in type.GetMethods(all).Cast<MethodBase>().Concat(type.GetConstructors(all)))
				{
					byte[] il;
					try
					{
						MethodBody body = method.GetMethodBody();
						il = body != null ? body.GetILAsByteArray() : null;
					}
					catch (Exception)
					{
						continue;
					}
					if (il == null)
					{
						continue;
					}
					for (int i = 0; i + 4 < il.Length; i++)
					{
						if (il[i] != 0x28 && il[i] != 0x6F)
						{
							continue;
						}
						int token = BitConverter.ToInt32(il, i + 1);
						if ((token >> 24) != 0x2B)
						{
							continue;
						}
						try
						{
							MethodBase called = method.Module.ResolveMethod(token,
								type.IsGenericType ? type.GetGenericArguments() : null,
								method.IsGenericMethod ? method.GetGenericArguments() : null);
							if (called.Name.StartsWith("Create") && called.Name.EndsWith("ServiceRequest") && called.IsGenericMethod)
							{
								Type[] args = called.GetGenericArguments();
								if (args.Length == 2 && !args[0].IsGenericParameter && !args[1].IsGenericParameter)
								{
									pairs[args[0]] = args[1];
								}
							}
						}
						catch (Exception)
						{
						}
					}
				}
			}
			return pairs;
		}
	}
}
