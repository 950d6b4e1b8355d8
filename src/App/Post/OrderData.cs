/*
 * An order row stored with SimpleSQL, keyed by Id. Price and farm type are each stored next to a
 * hash of "Id_OrderData_value". The setters write the value and its hash together. The Get methods
 * recompute the hash; on a mismatch they reset the value, save the row and throw. Reading the raw
 * properties skips this check.
 */
using Branovia.BitcoinDealer.App.Farming;
using net.branovia.miner.Helpers;
using Newtonsoft.Json;
using SimpleSQL;

namespace Branovia.BitcoinDealer.App.Post
{
	public class OrderData
	{
		[PrimaryKey]
		public int Id { get; set; }

		public long Price { get; set; }
		public string PriceHash { get; set; }

		public FarmType FarmType { get; set; }
		public string FarmTypeHash { get; set; }

		public FarmType GetFarmType()
		{
			CheckValue((int) FarmType, FarmTypeHash, ResetFarmType);
			return FarmType;
		}

		public FarmType SetFarmType(FarmType farmType)
		{
			FarmType = farmType;
			FarmTypeHash = HashHelper.GetHash(GetStringForHash((int) FarmType));
			return FarmType;
		}

		private void ResetFarmType()
		{
			FarmType = FarmType.None;
		}


		public long GetPrice()
		{
			CheckValue(Price, PriceHash, ResetPrice);
			return Price;
		}

		public void SetPrice(long price)
		{
			Price = price;
			PriceHash = HashHelper.GetHash(GetStringForHash(Price));
		}

		private void ResetPrice()
		{
			Price = 0;
		}

		/// <summary>
		/// A zero value skips the check, so a value reset to zero passes later reads. On a mismatch
		/// the row is saved before the throw, so storage holds the reset value. Example: Id 7 with
		/// price 500 hashes the string "7_OrderData_500".
		/// </summary>
		private void CheckValue(long value, string hash, ResetValueHandler resetValueHandler)
		{
			if (value != 0 && !HashHelper.GetHash(GetStringForHash(value)).Equals(hash))
			{
				long valueCopy = value;
				string hashCopy = hash;
				string checkedHash = HashHelper.GetHash(GetStringForHash(value));
				resetValueHandler();
				BitcoinStaticContainer.BitcoinDataHelper.Save(this);
				throw new System.SystemException("[ERROR] Value corrupted : v=" + valueCopy + "; h=" + hashCopy + "; ch=" + checkedHash + ";");
			}
		}

		private delegate void ResetValueHandler();

		private string GetStringForHash(long value)
		{
			// Id and class name are part of the hashed string, so the same value in another row or
			// class gives a different input.
			return Id + "_" + GetType().Name + "_" + value;
		}

		public override string ToString()
		{
			return base.ToString() +" | "+ Id +" | "+ Price +" | "+ PriceHash;
		}
	}
}
