/// <summary>
/// Opens customer web pages with the system's URL handler, adding language=DE when the current
/// thread's UI culture is German and language=EN for every other culture.
/// </summary>
internal static class BrowserLinks
{
	public static void OpenCustomerArea()
	{
		string baseUrl = "https://customers.example/?language=";
		string url;
		if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "de")
		{
			url = baseUrl + "DE";
		}
		else
		{
			url = baseUrl + "EN";
		}
		System.Diagnostics.Process.Start(url);
	}

	public static void OpenPurchasePage(int articleNumber)
	{
		// For article 42 this gives prices.php?article_no=42&language=, which is then completed
		// with DE or EN.
		string baseUrl = string.Format("https://customers.example/prices.php?article_no={0}&language=", articleNumber);
		string url;
		if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "de")
		{
			url = baseUrl + "DE";
		}
		else
		{
			url = baseUrl + "EN";
		}
		System.Diagnostics.Process.Start(url);
	}
}
