internal static class BrowserLinks
{
	public static void OpenCustomerArea()
	{
		string text = "https://customers.example/?language=";
		string text2;
		// Only a German UI culture gets the DE page; every other culture, including neutral ones,
		// falls back to EN.
		if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "de")
		{
			text2 = text + "DE";
		}
		else
		{
			text2 = text + "EN";
		}
		System.Diagnostics.Process.Start(text2);
	}

	public static void OpenPurchasePage(int articleNumber)
	{
		string fileName = string.Format("https://customers.example/prices.php?article_no={0}&language=", articleNumber);
		string text;
		if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "de")
		{
			text = fileName + "DE";
		}
		else
		{
			text = fileName + "EN";
		}
		System.Diagnostics.Process.Start(text);
	}
}
