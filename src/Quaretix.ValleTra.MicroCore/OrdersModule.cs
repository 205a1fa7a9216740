/*
 * Groups seven order-related submodules behind read-only properties. Each property creates its
 * submodule on first access with the shared _MicroCore and returns the same instance after that.
 * ReleaseSubModuls clears every cached reference, so the next access builds a fresh instance. No
 * submodule is disposed or told that it was released; references that callers already hold stay
 * usable.
 */
using Quaretix.ValleTra.MicroCore;

namespace Quaretix.ValleTra.MicroCore
{
	public class OrdersModule :
		MicroCore.BaseModule
	{
		private Orders.OrderModule _Order = null;
		private Orders.PaymentMethodModule _PaymentMethod = null;
		private Orders.PaymentMethodBasicRequestsModule _PaymentMethodBasicRequests = null;
		private Orders.PaymentMethodRequestsModule _PaymentMethodRequests = null;
		private Orders.DeliveryMethodModule _DeliveryMethod = null;
		private Orders.DeliveryMethodRequestsModule _DeliveryMethodRequests = null;
		private Orders.OrderProductsModule _OrderProducts = null;

		public Orders.OrderModule Order
		{
			get
			{
				// First access creates the module, and later calls return that instance until
				// ReleaseSubModuls clears it.
				if (_Order == null) _Order = new Orders.OrderModule(_MicroCore);
				return _Order;
			}
		}

		public Orders.PaymentMethodModule PaymentMethod
		{
			get
			{
				if (_PaymentMethod == null) _PaymentMethod = new Orders.PaymentMethodModule(_MicroCore);
				return _PaymentMethod;
			}
		}

		public Orders.PaymentMethodBasicRequestsModule PaymentMethodBasicRequests
		{
			get
			{
				if (_PaymentMethodBasicRequests == null) _PaymentMethodBasicRequests = new Orders.PaymentMethodBasicRequestsModule(_MicroCore);
				return _PaymentMethodBasicRequests;
			}
		}

		public Orders.PaymentMethodRequestsModule PaymentMethodRequests
		{
			get
			{
				if (_PaymentMethodRequests == null) _PaymentMethodRequests = new Orders.PaymentMethodRequestsModule(_MicroCore);
				return _PaymentMethodRequests;
			}
		}

		public Orders.DeliveryMethodModule DeliveryMethod
		{
			get
			{
				if (_DeliveryMethod == null) _DeliveryMethod = new Orders.DeliveryMethodModule(_MicroCore);
				return _DeliveryMethod;
			}
		}

		public Orders.DeliveryMethodRequestsModule DeliveryMethodRequests
		{
			get
			{
				if (_DeliveryMethodRequests == null) _DeliveryMethodRequests = new Orders.DeliveryMethodRequestsModule(_MicroCore);
				return _DeliveryMethodRequests;
			}
		}

		public Orders.OrderProductsModule OrderProducts
		{
			get
			{
				if (_OrderProducts == null) _OrderProducts = new Orders.OrderProductsModule(_MicroCore);
				return _OrderProducts;
			}
		}

		/// <summary>
		/// Základní konstruktor
		/// </summary>
		/// <param name="inMicroCoreModule">Instance MicroCoreModule</param>
		public OrdersModule(MicroCoreModule inMicroCoreModule)
			: base(inMicroCoreModule)
		{
		}

		/// <summary>
		/// Each field ends up null whether or not it was ever created, and the old instances are
		/// simply dropped.
		/// </summary>
		public void ReleaseSubModuls()
		{
			if (_Order != null) _Order = null;
			if (_PaymentMethod != null) _PaymentMethod = null;
			if (_PaymentMethodBasicRequests != null) _PaymentMethodBasicRequests = null;
			if (_PaymentMethodRequests != null) _PaymentMethodRequests = null;
			if (_DeliveryMethod != null) _DeliveryMethod = null;
			if (_DeliveryMethodRequests != null) _DeliveryMethodRequests = null;
			if (_OrderProducts != null) _OrderProducts = null;
		}
	}
}
