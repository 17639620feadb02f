// Stand-in for the store IAP plugin's reply classes (IapResponse, IapError, IapVerifyReceipt) that
// BillingManager maps the plugin's JSON replies onto with LitJson: public fields named as the JSON.
using System.Collections.Generic;

public class IapResponse
{
	public class Response
	{
		public string method;
		public Result result;
	}

	public class Result
	{
		public string code;
		public int count;
		public List<Product> product;
	}

	public class Product
	{
		public string id;
		public string name;
		public int price;
		public Status status;
		public int validity;
	}

	public class Status
	{
		public string code;
	}
}

public class IapError
{
	public class Error
	{
		public string errorMessage;
	}
}

public class IapVerifyReceipt
{
	public class VerifyReceipt
	{
		public int count;
		public string message;
		public List<Product> product;
	}

	public class Product
	{
		public string appid;
		public string bp_info;
		public int charge_amount;
		public string detail_pname;
		public string log_time;
		public string product_id;
		public string tcash_flag;
		public string tid;
	}
}
