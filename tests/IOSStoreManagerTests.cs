/*
 * Tests IOSStoreManager against a three-product catalogue written for each test and named through
 * IOS_STORE_CATALOGUE. It covers validation, the product lists, payment and restore before and
 * after a product is marked bought, and the '|'-separated messages that fill the lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

public class IOSStoreManagerTests : ScriptTest {
	static readonly IOSStoreManager Store = new GameObject("IOSStoreManager").AddComponent<IOSStoreManager>();

	/// <summary>
	/// setenv from libc changes the native environment that getenv reads; on Unix,
	/// Environment.SetEnvironmentVariable changes only the runtime's own copy.
	/// </summary>
	[DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
	[DllImport("__Internal")] static extern void Store_TestMarkBought(string productId);

	public IOSStoreManagerTests()
	{
		string catalogue = Path.Combine(DataPath, "catalogue.txt");
		// Each line holds id, name, description and price, separated by tabs.
		File.WriteAllLines(catalogue, new[] { "coin\t100 Coins\tA bag of coins\t$0.99", "gem\tGem\tOne shiny gem\t$1.99", "vip\tVIP\tNo ads\t$4.99" });
		setenv("IOS_STORE_CATALOGUE", catalogue, 1);
	}

	[Fact]
	public void StoreInit_ValidatesKnownIdsAndReportsTheOthers()
	{
		List<string> valid = null;
		IOSStoreManager.ValidateFinish = ids => valid = ids;
		TextWriter output = Console.Out;
		StringWriter log = new StringWriter();
		// Unknown ids are written to the console, so output is captured for this one call and put
		// back at once.
		Console.SetOut(log);

		Store._StoreInit(new[] { "coin", "sword", "gem" });
		Console.SetOut(output);

		Assert.Equal(new[] { "coin", "gem" }, valid);
		Assert.Contains("Unity-無效產品編號sword", log.ToString());
		Store._StoreInit(new List<string> { "sword" });
		// With no known id the callback gets an empty list, not null.
		Assert.Empty(valid);
	}

	[Fact]
	public void ProductInit_FillsTheProductListsInOrder()
	{
		Store._ProductInit(new List<string> { "gem", "sword", "coin" });

		// One entry per requested id, 1 if the catalogue has it and 0 if not, while the product
		// lists keep only the known ids in request order.
		Assert.Equal(new[] { 1, 0, 1 }, Store.IOSIndex);
		Assert.Equal(new[] { "gem", "coin" }, Store.ProductID);
		Assert.Equal(new[] { "Gem", "100 Coins" }, Store.ProductName);
		Assert.Equal(new[] { "One shiny gem", "A bag of coins" }, Store.ProductDescription);
		Assert.Equal(new[] { "$1.99", "$0.99" }, Store.ProductPrice);
		Assert.Equal(new[] { false, false }, Store.ProductIsDownload);
	}

	[Fact]
	public void PaymentAndRestore_AnswerUnpaidUntilBought()
	{
		List<string> cancelled = new List<string>(), used = new List<string>(), restored = new List<string>(), notRestored = new List<string>();
		IOSStoreManager.CancelBuy = id => cancelled.Add(id);
		IOSStoreManager.OnUseProduct = id => used.Add(id);
		IOSStoreManager.OnCompleteRestore = ids => restored.Add(ids);
		IOSStoreManager.OnCancelRestore = message => notRestored.Add(message);

		Store._Restore();
		Store._PaymentRequest("vip");
		Assert.Single(notRestored);
		Assert.Equal(new[] { "vip" }, cancelled);
		Assert.Empty(used);

		// Once Store_TestMarkBought has marked vip, the same payment and restore calls succeed.
		Store_TestMarkBought("vip");
		Store._PaymentRequest("vip");
		Store._Restore();
		Store._ProductInit(new[] { "vip" });
		Assert.Equal(new[] { "vip" }, used);
		Assert.Equal(new[] { "vip" }, restored);
		Assert.Equal(new[] { true }, Store.ProductIsDownload);
	}

	[Fact]
	public void Parsing_SkipsEmptyFieldsAndMarksBadValues()
	{
		Store.gameObject.SendMessage("SendProductID", "|coin||gem");
		// Empty fields are skipped and "x" becomes -1, so "1||x|3|" gives 1, -1, 3.
		Store.gameObject.SendMessage("SendIndex", "1||x|3|");
		// "maybe" reads as false and the empty field is skipped, so four fields give three values.
		Store.gameObject.SendMessage("SendProductIsDownload", "true|maybe||False");

		Assert.Equal(new[] { "coin", "gem" }, Store.ProductID);
		Assert.Equal(new[] { 1, -1, 3 }, Store.IOSIndex);
		Assert.Equal(new[] { true, false, false }, Store.ProductIsDownload);

		Store.gameObject.SendMessage("SendProductID", "vip");
		// A later message replaces the lists rather than adding to them.
		Store.gameObject.SendMessage("SendIndex", "7");
		Assert.Equal(new[] { "vip" }, Store.ProductID);
		Assert.Equal(new[] { 7 }, Store.IOSIndex);
	}
}
