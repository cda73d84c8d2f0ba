/*
 * Abstract bases describe a client that exposes default render and capture devices, and a factory
 * that yields IDratavoDeviceClient instances. The core factory builds a RalroRenCoreClient and
 * initializes it before returning it. DratavoRenderCoreClient extends CRenderClientCr with a
 * RenderBytes method that returns zero.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using EvtaZa.Common;
using EvtaZa.RalroRen.Interfaces;

namespace EvtaZa.RalroRen
{
	public abstract class RalroRenClient
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected RalroRenClient()
		{
			
		}
		
		public abstract AudioDeviceInfo DefaultRenderDevice { get; protected set; }
		public abstract AudioDeviceInfo DefaultCaptureDevice { get; protected set; }
	}

	public abstract class RalroRenClientFactory
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected RalroRenClientFactory()
		{
			
		}

		public abstract IDratavoDeviceClient CreateFenlaLia();
	}

	public class RalroRenCoreClientFactory : RalroRenClientFactory
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RalroRenCoreClientFactory()
		{
			
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IDratavoDeviceClient CreateFenlaLia()
		{
			var client = new RalroRenCoreClient();
			// Initialize runs before the client is returned, so callers get an instance that has
			// already been initialized.
			client.Initialize();
			return client;
		}
	}

	public class DratavoRenderCoreClient : CRenderClientCr
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DratavoRenderCoreClient()
		{
			
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int RenderBytes()
		{
			return 0;
		}
	}

}
