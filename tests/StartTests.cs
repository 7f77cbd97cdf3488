/*
 * Checks that a first boot reaches the main menu with its four buttons, fills the content database
 * with the expected row counts and writes the sample scenes' images into the data folder.
 */
using System.Data.SQLite;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	static long Count(string db, string table)
	{
		using (SQLiteConnection con = new SQLiteConnection("Data Source=" + db))
		{
			con.Open();
			// The table name is joined into the SQL text, so only the fixed names below are
			// passed; COUNT(*) comes back as a long.
			return (long)new SQLiteCommand("SELECT COUNT(*) FROM " + table, con).ExecuteScalar();
		}
	}

	[Fact]
	public void BootUpdatesTheCatalogueAndOpensTheMainMenu()
	{
		HostSettings s = Harness.Start();
		string shown = HostApp.Describe();
		Assert.Contains("Scene MainMenu_Phone", shown);
		foreach (string button in new[] { "Katalog", "Inspiration", "Visualisieren", "Händler" })
			Assert.Contains("Button \"" + button + "\"", shown);
		string db = Harness.ContentDatabase(s.data);
		Assert.Equal(4, Count(db, "ProductList"));
		Assert.Equal(3, Count(db, "ShopList"));
		Assert.Equal(9, Count(db, "navigation_info"));
		Assert.True(File.Exists(Path.Combine(s.data, "saveData", "6", "Scene6", "ThumbImage.jpg")));
	}
}
