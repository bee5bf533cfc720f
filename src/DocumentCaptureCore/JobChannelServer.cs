/*
 * Exposes the JobChannel type as a singleton remoting object over a named IPC channel and lets a
 * client probe it. Server and client agree on the port "DCU_JobRunner_IPC_" plus the caller's name
 * and on the object URI "BullteinBoard". Zero lease times keep the singleton alive for as long as
 * the process runs.
 */
using System;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Permissions;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Lifetime;

namespace DocumentCaptureCore {
	public sealed class JobChannelServer : IDisposable {
		IpcServerChannel servChannel;
		/// <summary>
		/// Static, so at most one such channel is created per application domain; RemoveChannel and
		/// Dispose never unregister it.
		/// </summary>
		static IpcServerChannel appRootServer;

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public bool CreateServer(string portName) {
			try {
				servChannel = new IpcServerChannel("DCU_JobRunner_IPC_" + portName);
				ChannelServices.RegisterChannel(servChannel,true);
				RemotingConfiguration.RegisterWellKnownServiceType(
					typeof(JobChannel), "BullteinBoard",
					WellKnownObjectMode.Singleton);
				// A zero lease time gives remoting objects an infinite lifetime, so the singleton
				// is not collected between client calls.
				LifetimeServices.LeaseTime=TimeSpan.Zero;
				LifetimeServices.RenewOnCallTime=TimeSpan.Zero;
			} catch( Exception ) {
				return false;
			}
			return true;
		}

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		public bool CreateAppRootServer(string portName)
		{
			try {
				// Once the channel exists, later calls skip registration and still return true.
				if(appRootServer == null) {
					appRootServer = new IpcServerChannel("DCU_JobRunner_IPC_" + portName);
					ChannelServices.RegisterChannel(appRootServer, true);
					RemotingConfiguration.RegisterWellKnownServiceType(
						typeof(JobChannel), "BullteinBoard",
						WellKnownObjectMode.Singleton);
					LifetimeServices.LeaseTime = TimeSpan.Zero;
					LifetimeServices.RenewOnCallTime = TimeSpan.Zero;
				}
			} catch(Exception) {
				return false;
			}
			return true;
		}

		public void RemoveChannel() {
			try {
				if(servChannel != null) {
					ChannelServices.UnregisterChannel(servChannel);
				}
			} catch( Exception ) {
			}
		}

		public void Dispose() {
			RemoveChannel();
			servChannel = null;
		}
	}

	public class ServerMethods {
		public static event EventHandler StartHandler;
		/// <summary>
		/// Raises StartHandler with a null sender; with no subscribers nothing happens.
		/// </summary>
		public static void Start() {
			if(StartHandler != null)
				StartHandler(null,EventArgs.Empty);
		}
	}

	public sealed class JobChannelClient : IDisposable {
		IpcClientChannel clientChannel;

		public bool TryConnect(string portName) {
			try {
				clientChannel=new IpcClientChannel();
				ChannelServices.RegisterChannel(clientChannel, true);
				// Registering the same client type twice throws, so the URL mapping is added only
				// on the first attempt in this domain.
				WellKnownClientTypeEntry e = RemotingConfiguration.IsWellKnownClientType(typeof(JobChannel));
				if(e == null || e.ObjectType!=typeof(JobChannel)) {
					RemotingConfiguration.RegisterWellKnownClientType(
						typeof(JobChannel), "ipc://DCU_JobRunner_IPC_" + portName + "/BullteinBoard");
				}
				// With the client type registered, new yields a proxy to the server singleton, so
				// reading IsRunning is a remote call that fails when nothing listens on that port.
				JobChannel channel=new JobChannel();
				return channel.IsRunning;
			} catch( Exception ) {
				// The channel is unregistered, so a later try can register its own.
				Dispose();
			}
			return false;
		}

		public void Dispose() {
			try {
				if(clientChannel != null) {
					ChannelServices.UnregisterChannel(clientChannel);
				}
				clientChannel = null;
			} catch( Exception ) {
			}
		}
	}
}
