/*
 * Manages one SQLite database file holding products, designers, shops, a tree of navigation
 * folders and the links from folders to those items. The constructor builds a closed connection
 * and then creates any missing tables. Each method that touches the database opens the shared
 * connection, runs its commands and closes it again before a normal return. Save methods write
 * arrays inside one transaction by reusing a single parameterized INSERT OR REPLACE command. Read
 * methods fill one object by key, while the last methods walk navigation_products and
 * navigation_info to build the NavigationPoint lists for a folder; every read logs failures and
 * passes the connection to DatabaseManager.DataBaseFatalError.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Data;
using System.Data.SQLite;

/// <summary>
/// Every table schema is written twice, once in SetupDatabaseTables and once in the matching Clear
/// method, and the Read methods address columns by position. A column change must therefore be made
/// in both schema strings and in the reader indexes together.
/// </summary>
public class ProductNavigationShopAcess {
    /// <summary>
    /// Shared by all methods. Each database method opens it on entry and closes it before returning
    /// normally, so it is expected to be closed whenever such a method starts.
    /// </summary>
    private SQLiteConnection con;


    /// <summary>
    /// Order matters: the connection object must exist before SetupDatabaseTables opens it.
    /// Creating an instance therefore touches the file at once, creating missing tables and
    /// dropping SaveAlbum, SaveScene and SaveInteractiveObject.
    /// </summary>
    public ProductNavigationShopAcess(string path)
    {
        SetupDataBaseConnection(path);
        SetupDatabaseTables();
    }

    /// <summary>
    /// Only builds the connection object from the path and opens nothing. Calling it again replaces
    /// con, so every later call works on the new file.
    /// </summary>
    public void SetupDataBaseConnection(string path)
    {
        // The path is placed directly after Data Source; the file is first accessed when a method
        // calls Open.
        con = new SQLiteConnection("Data Source = " + path + "; Version=3; New=False; Compress=False;");
    }



    /// <summary>
    /// Runs all statements as one multi-statement command. The CREATE TABLE IF NOT EXISTS parts
    /// leave existing tables and their rows untouched, so a schema change here does not reach a
    /// file that already has the table; only the matching Clear method rebuilds it with the new
    /// columns.
    /// </summary>
    private void SetupDatabaseTables()
    {
        SQLiteCommand command;

        con.Open();
        command = con.CreateCommand();
        // The three DROP statements at the end run on every construction, so nothing stored in
        // SaveAlbum, SaveScene or SaveInteractiveObject survives the creation of a new instance of
        // this class.
        command.CommandText = "CREATE TABLE IF NOT EXISTS ProductList(\tID_intern INTEGER PRIMARY KEY,product_ID TEXT," +
                                                                    "product_activated BOOLEAN,product_name_de TEXT,product_name_fr TEXT,product_name_it TEXT," +
                                                                    "product_header_de TEXT,product_header_fr TEXT,product_header_it TEXT,product_designer TEXT," +
                                                                    "designer_ID INTEGER,product_price TEXT,product_description_de TEXT,product_description_fr TEXT," +
                                                                    "product_description_it TEXT,URL_de TEXT,URL_fr TEXT,URL_it TEXT,modell_version NUMBER," +
                                                                    "modell_path TEXT,image_version NUMBER,image_path TEXT,date_change TIMESTAMP);" +
                               "CREATE TABLE IF NOT EXISTS designers(\tdesigner_ID INTEGER PRIMARY KEY,designer_name TEXT,designer_header TEXT," +
                                                                        "designer_activated BOOl,designer_description_de TEXT,designer_description_fr TEXT,designer_description_it TEXT," +
                                                                        "designer_image_version NUMBER,designer_image_path TEXT);" +
                                "CREATE TABLE IF NOT EXISTS navigation_info(\tnavigation_ID INTEGER PRIMARY KEY,navparent_ID INTEGER NOT NULL,folderOrder INTEGER,menu_item TEXT," +
                                                                            " image_path TEXT,image_version INTEGER,has3D_modell BOOL,header_de TEXT,header_fr TEXT,header_it TEXT,header_en TEXT);" +
                                "CREATE TABLE IF NOT EXISTS navigation_products(\tlink_ID INTEGER PRIMARY KEY,navigation_ID INTEGER NOT NULL,folderOrder INTEGER NOT NULL," +
                                                                                "intern_ID INTEGER,designer_ID INTEGER,shop_ID INTEGER);" +
                                "CREATE TABLE IF NOT EXISTS ShopList(\tshop_ID INTEGER PRIMARY KEY,shop_activated BOOL,shop_name_de TEXT," +
                                                                    "shop_name_fr TEXT,shop_name_it TEXT,shop_adress1 TEXT,shop_adress2 TEXT,shop_zip_de TEXT,shop_zip_fr TEXT," +
                                                                    "shop_zip_it TEXT,shop_tel TEXT,shop_description_de TEXT,shop_description_fr TEXT,shop_description_it TEXT," +
                                                                    "shop_lat REAL,shop_long REAL,mo_from TEXT,mo_to TEXT,tu_from TEXT,tu_to TEXT,we_from TEXT,we_to TEXT," +
                                                                    "th_from TEXT,th_to TEXT,fr_from TEXT,fr_to TEXT,sa_from TEXT,sa_to TEXT,shop_image_path TEXT,shop_image_version NUMBER);" +
                                "DROP TABLE IF EXISTS SaveAlbum;" +
                                "DROP TABLE IF EXISTS SaveScene;" +
                                "DROP TABLE IF EXISTS SaveInteractiveObject;";

        command.ExecuteNonQuery();
        con.Close();
    }

    /// <summary>
    /// Removes every product by dropping and recreating ProductList. The CREATE here needs no IF
    /// NOT EXISTS because the DROP in the same command has just removed the table.
    /// </summary>
    public void ClearProductTable()
    {
        Debug.Log("ClearProductTable");
        con.Open();
        SQLiteCommand command;
        command = con.CreateCommand();
        // This column list must stay identical to the one in SetupDatabaseTables.
        // ReadProductInformation reads columns 1 to 21 by position in exactly this order, from
        // product_ID to image_path; date_change at 22 is not read back.
        command.CommandText = "DROP TABLE IF EXISTS ProductList; " +
                              " CREATE TABLE ProductList(\tID_intern INTEGER PRIMARY KEY,product_ID TEXT," +
                                                                "product_activated BOOLEAN,product_name_de TEXT,product_name_fr TEXT,product_name_it TEXT," +
                                                                "product_header_de TEXT,product_header_fr TEXT,product_header_it TEXT,product_designer TEXT," +
                                                                "designer_ID INTEGER,product_price TEXT,product_description_de TEXT,product_description_fr TEXT," +
                                                                "product_description_it TEXT,URL_de TEXT,URL_fr TEXT,URL_it TEXT,modell_version NUMBER," +
                                                                "modell_path TEXT,image_version NUMBER,image_path TEXT,date_change TIMESTAMP);";
        command.ExecuteNonQuery();
        con.Close();
    }

    /// <summary>
    /// Uses the same drop-and-recreate pattern for designers. ReadDesignerInformation depends on
    /// this order, with designer_ID at position 0 through designer_image_path at position 8.
    /// </summary>
    public void ClearDesignerTable()
    {
        Debug.Log("ClearDesignerTable");
        con.Open();
        SQLiteCommand command;
        command = con.CreateCommand();
        command.CommandText = "DROP TABLE IF EXISTS designers;" +
                              "CREATE TABLE designers(\tdesigner_ID INTEGER PRIMARY KEY,designer_name TEXT,designer_header TEXT," +
                                                                        "designer_activated BOOl,designer_description_de TEXT,designer_description_fr TEXT,designer_description_it TEXT," +
                                                                        "designer_image_version NUMBER,designer_image_path TEXT);";
        command.ExecuteNonQuery();
        con.Close();
    }

    /// <summary>
    /// Empties the folder tree by rebuilding navigation_info. Until SaveNavigationInformation
    /// refills it, ReadTopNavigationPoints and the child-folder part of ReadObjectsUnderParent find
    /// no rows.
    /// </summary>
    public void ClearNavigationTable()
    {
        Debug.Log("ClearNavigationTable");
        con.Open();
        SQLiteCommand command;
        command = con.CreateCommand();
        command.CommandText = "DROP TABLE IF EXISTS navigation_info;" +
                              "CREATE TABLE navigation_info(\tnavigation_ID INTEGER PRIMARY KEY,navparent_ID INTEGER NOT NULL,folderOrder INTEGER,menu_item TEXT," +
                                                                    " image_path TEXT,image_version INTEGER,has3D_modell BOOL,header_de TEXT,header_fr TEXT,header_it TEXT,header_en TEXT);";
        command.ExecuteNonQuery();
        con.Close();
    }

    /// <summary>
    /// Rebuilds navigation_products, which drops every link from a folder to a product, designer or
    /// shop.
    /// </summary>
    public void ClearNavigationLinkTable()
    {
        Debug.Log("ClearNavigationLinkTable");
        con.Open();
        SQLiteCommand command;
        command = con.CreateCommand();
        command.CommandText = "DROP TABLE IF EXISTS navigation_products;" +
                              "CREATE TABLE navigation_products(\tlink_ID INTEGER PRIMARY KEY,navigation_ID INTEGER NOT NULL,folderOrder INTEGER NOT NULL," +
                                                                    "intern_ID INTEGER,designer_ID INTEGER,shop_ID INTEGER);";
        command.ExecuteNonQuery();
        con.Close();
    }

    /// <summary>
    /// Rebuilds ShopList. ReadShopInformation reads its 30 columns by position, from shop_ID at 0
    /// through shop_image_version at 29, so this order must match the one in SetupDatabaseTables.
    /// </summary>
    public void ClearShopsTable()
    {
        Debug.Log("ClearShopsTable");
        con.Open();
        SQLiteCommand command;
        command = con.CreateCommand();
        command.CommandText = "DROP TABLE IF EXISTS ShopList;" +
                              "CREATE TABLE ShopList(\t\tshop_ID INTEGER PRIMARY KEY,shop_activated BOOL,shop_name_de TEXT," +
                                                                "shop_name_fr TEXT,shop_name_it TEXT,shop_adress1 TEXT,shop_adress2 TEXT,shop_zip_de TEXT,shop_zip_fr TEXT," +
                                                                "shop_zip_it TEXT,shop_tel TEXT,shop_description_de TEXT,shop_description_fr TEXT,shop_description_it TEXT," +
                                                                "shop_lat REAL,shop_long REAL,mo_from TEXT,mo_to TEXT,tu_from TEXT,tu_to TEXT,we_from TEXT,we_to TEXT," +
                                                                "th_from TEXT,th_to TEXT,fr_from TEXT,fr_to TEXT,sa_from TEXT,sa_to TEXT,shop_image_path TEXT,shop_image_version NUMBER);";
        command.ExecuteNonQuery();
        con.Close();
    }


    #region ProductInformation

    /// <summary>
    /// Wraps the single object in a one-element array so that the batch path below handles it.
    /// </summary>
    public void SaveProductInformation(ProductObject informationToSave)
    {
        ProductObject[] dbo = new ProductObject[1];
        dbo[0] = informationToSave;
        SaveProductInformation(dbo);
    }

    /// <summary>
    /// Upserts each product by its ID_intern. INSERT OR REPLACE deletes any row with the same
    /// primary key and inserts the new one, so every column takes the object's value, not only the
    /// changed ones. Rows with other IDs stay as they are, and an empty array simply begins and
    /// ends an empty transaction.
    /// </summary>
    public void SaveProductInformation(ProductObject[] informationToSave)
    {
        con.Open();
        // All inserts share one explicit transaction, so SQLite commits them together at END
        // TRANSACTION instead of once per row.
        SQLiteCommand transaction = new SQLiteCommand("BEGIN TRANSACTION", con);
        transaction.ExecuteNonQuery();

        SQLiteCommand command;
        // Prepares the command once. The loop below only swaps the parameter values and executes
        // it again for each object.
        command = new SQLiteCommand("INSERT OR REPLACE INTO ProductList (\tID_intern,product_ID,product_activated,product_name_de,product_name_fr,product_name_it," +
                                                                        "product_header_de,product_header_fr,product_header_it,product_designer,designer_ID,product_price," +
                                                                        "product_description_de,product_description_fr,product_description_it,URL_de,URL_fr,URL_it," +
                                                                        "modell_version,modell_path,image_version,image_path,date_change) VALUES " +
                                                                        "(@ID_intern, @product_ID, @product_activated, @product_name_de, @product_name_fr, " +
                                                                        "@product_name_it, @product_header_de, @product_header_fr, @product_header_it, @product_designer, " +
                                                                        "@designer_ID, @product_price, @product_description_de, @product_description_fr, @product_description_it, " +
                                                                        "@URL_de, @URL_fr, @URL_it, @modell_version, @modell_path, @image_version, @image_path, @date_change);", con);

        // Adds each parameter by name once, without a value. The names must match the @
        // placeholders in the SQL text exactly, because the loop looks them up by the same
        // strings.
        command.Parameters.Add(new SQLiteParameter("@ID_intern"));
        command.Parameters.Add(new SQLiteParameter("@product_ID"));
        command.Parameters.Add(new SQLiteParameter("@product_activated"));
        command.Parameters.Add(new SQLiteParameter("@product_name_de"));
        command.Parameters.Add(new SQLiteParameter("@product_name_fr"));
        command.Parameters.Add(new SQLiteParameter("@product_name_it"));
        command.Parameters.Add(new SQLiteParameter("@product_header_de"));
        command.Parameters.Add(new SQLiteParameter("@product_header_fr"));
        command.Parameters.Add(new SQLiteParameter("@product_header_it"));
        command.Parameters.Add(new SQLiteParameter("@product_designer"));
        command.Parameters.Add(new SQLiteParameter("@designer_ID"));
        command.Parameters.Add(new SQLiteParameter("@product_price"));
        command.Parameters.Add(new SQLiteParameter("@product_description_de"));
        command.Parameters.Add(new SQLiteParameter("@product_description_fr"));
        command.Parameters.Add(new SQLiteParameter("@product_description_it"));
        command.Parameters.Add(new SQLiteParameter("@URL_de"));
        command.Parameters.Add(new SQLiteParameter("@URL_fr"));
        command.Parameters.Add(new SQLiteParameter("@URL_it"));
        command.Parameters.Add(new SQLiteParameter("@modell_version"));
        command.Parameters.Add(new SQLiteParameter("@modell_path"));
        command.Parameters.Add(new SQLiteParameter("@image_version"));
        command.Parameters.Add(new SQLiteParameter("@image_path"));
        command.Parameters.Add(new SQLiteParameter("@date_change"));

        // Each pass overwrites all 23 parameter values before executing, so no value carries over
        // from the previous object.
        for (int i = 0; i < informationToSave.Length; i++)
        {
            command.Parameters["@ID_intern"].Value = informationToSave[i].ID_intern;
            command.Parameters["@product_ID"].Value = informationToSave[i].product_ID;
            command.Parameters["@product_activated"].Value = informationToSave[i].product_activated;
            command.Parameters["@product_name_de"].Value = informationToSave[i].product_name_de;
            command.Parameters["@product_name_fr"].Value = informationToSave[i].product_name_fr;
            command.Parameters["@product_name_it"].Value = informationToSave[i].product_name_it;
            command.Parameters["@product_header_de"].Value = informationToSave[i].product_header_de;
            command.Parameters["@product_header_fr"].Value = informationToSave[i].product_header_fr;
            command.Parameters["@product_header_it"].Value = informationToSave[i].product_header_it;
            command.Parameters["@product_designer"].Value = informationToSave[i].product_designer;
            command.Parameters["@designer_ID"].Value = informationToSave[i].designer_ID;
            command.Parameters["@product_price"].Value = informationToSave[i].product_price;
            command.Parameters["@product_description_de"].Value = informationToSave[i].product_description_de;
            command.Parameters["@product_description_fr"].Value = informationToSave[i].product_description_fr;
            command.Parameters["@product_description_it"].Value = informationToSave[i].product_description_it;
            command.Parameters["@URL_de"].Value = informationToSave[i].URL_de;
            command.Parameters["@URL_fr"].Value = informationToSave[i].URL_fr;
            command.Parameters["@URL_it"].Value = informationToSave[i].URL_it;
            command.Parameters["@modell_version"].Value = informationToSave[i].modell_version;
            command.Parameters["@modell_path"].Value = informationToSave[i].modell_path;
            command.Parameters["@image_version"].Value = informationToSave[i].image_version;
            command.Parameters["@image_path"].Value = informationToSave[i].image_path;
            // date_change is written to the table, but ReadProductInformation never copies column
            // 22 back into the object.
            command.Parameters["@date_change"].Value = informationToSave[i].date_change;
            command.ExecuteNonQuery();
        }
        // END TRANSACTION is SQLite's synonym for COMMIT and makes every row written since BEGIN
        // visible at once.
        SQLiteCommand transactionEND = new SQLiteCommand("END TRANSACTION", con);
        transactionEND.ExecuteNonQuery();
        con.Close();
    }

    /// <summary>
    /// Reads all information to a product with the specified ID
    /// </summary>
    /// <param name="searched_ID"></param>
    /// <returns>returns an object containing all product information</returns>
    public ProductObject ReadProductInformation(int searched_ID)
    {
        // The returned object always carries searched_ID, even when no row matches. In that case
        // every other field keeps ProductObject's default, so a missing product looks the same as
        // an empty one.
        con.Open();
        ProductObject returnObj = new ProductObject();
        returnObj.ID_intern = searched_ID;
        SQLiteCommand command;
        command = con.CreateCommand();

        // searched_ID is an int, so the concatenation only adds digits and an optional minus sign
        // to the SQL. ID_intern is the primary key, so at most one row comes back.
        command.CommandText = "Select * FROM ProductList WHERE ID_intern = " + searched_ID + ";";

        try
        {
            using (SQLiteDataReader r = command.ExecuteReader())
            {
                // Indexes follow the CREATE TABLE order. Column 0 (ID_intern) is skipped because
                // it is already set, and each IsDBNull check leaves the default in place for a
                // NULL column instead of letting GetString or GetInt32 throw.
                while (r.Read())
                {
                    if (!r.IsDBNull(1)) returnObj.product_ID = r.GetString(1);
                    if (!r.IsDBNull(2)) returnObj.product_activated = r.GetBoolean(2);
                    if (!r.IsDBNull(3)) returnObj.product_name_de = r.GetString(3);
                    if (!r.IsDBNull(4)) returnObj.product_name_fr = r.GetString(4);
                    if (!r.IsDBNull(5)) returnObj.product_name_it = r.GetString(5);
                    if (!r.IsDBNull(6)) returnObj.product_header_de = r.GetString(6);
                    if (!r.IsDBNull(7)) returnObj.product_header_fr = r.GetString(7);
                    if (!r.IsDBNull(8)) returnObj.product_header_it = r.GetString(8);
                    if (!r.IsDBNull(9)) returnObj.product_designer = r.GetString(9);
                    if (!r.IsDBNull(10)) returnObj.designer_ID = r.GetInt32(10);
                    if (!r.IsDBNull(11)) returnObj.product_price = r.GetString(11);
                    if (!r.IsDBNull(12)) returnObj.product_description_de = r.GetString(12);
                    if (!r.IsDBNull(13)) returnObj.product_description_fr = r.GetString(13);
                    if (!r.IsDBNull(14)) returnObj.product_description_it = r.GetString(14);
                    if (!r.IsDBNull(15)) returnObj.URL_de = r.GetString(15);
                    if (!r.IsDBNull(16)) returnObj.URL_fr = r.GetString(16);
                    if (!r.IsDBNull(17)) returnObj.URL_it = r.GetString(17);
                    if (!r.IsDBNull(18)) returnObj.modell_version = r.GetInt32(18);
                    if (!r.IsDBNull(19)) returnObj.modell_path = r.GetString(19);
                    if (!r.IsDBNull(20)) returnObj.image_version = r.GetInt32(20);
                    if (!r.IsDBNull(21)) returnObj.image_path = r.GetString(21);
                }
                r.Close();
            }
        }
        catch (System.Exception e)
        {
            // On any failure the partly filled object is still returned after logging and the
            // fatal-error call, because the con.Close and return below run either way.
            Debug.Log(e);
            DatabaseManager.DataBaseFatalError(con);
        }

        con.Close();

        return returnObj;
    }
    #endregion

    #region DesignerInformation
    /// <summary>
    /// Single-object form of the batch save below.
    /// </summary>
    public void SaveDesignerInformation(DesignerObject informationToSave)
    {
        DesignerObject[] dbo = new DesignerObject[1];
        dbo[0] = informationToSave;
        SaveDesignerInformation(dbo);
    }

    /// <summary>
    /// Upserts designers by designer_ID inside one transaction. A row with the same designer_ID is
    /// replaced as a whole, and all other rows stay.
    /// </summary>
    public void SaveDesignerInformation(DesignerObject[] informationToSave)
    {
        con.Open();
        SQLiteCommand transaction = new SQLiteCommand("BEGIN TRANSACTION", con);
        transaction.ExecuteNonQuery();

        SQLiteCommand command;
        command = new SQLiteCommand("INSERT OR REPLACE INTO designers (\t " +
                                                                        "designer_ID, " +
                                                                        " designer_name, " +
                                                                        " designer_header, " +
                                                                        " designer_activated, " +
                                                                        " designer_description_de, " +
                                                                        " designer_description_fr, " +
                                                                        " designer_description_it, " +
                                                                        " designer_image_version, " +
                                                                        " designer_image_path " +
                                                                        ") VALUES " +
                                                                        "(@designer_ID, @designer_name, @designer_header, " +
                                                                        "@designer_activated, @designer_description_de, @designer_description_fr, " +
                                                                        "@designer_description_it, @designer_image_version, @designer_image_path);", con);

        // Adds nine named parameters, one per designers column, which the loop below refills for
        // each designer.
        command.Parameters.Add(new SQLiteParameter("@designer_ID"));
        command.Parameters.Add(new SQLiteParameter("@designer_name"));
        command.Parameters.Add(new SQLiteParameter("@designer_header"));
        command.Parameters.Add(new SQLiteParameter("@designer_activated"));
        command.Parameters.Add(new SQLiteParameter("@designer_description_de"));
        command.Parameters.Add(new SQLiteParameter("@designer_description_fr"));
        command.Parameters.Add(new SQLiteParameter("@designer_description_it"));
        command.Parameters.Add(new SQLiteParameter("@designer_image_version"));
        command.Parameters.Add(new SQLiteParameter("@designer_image_path"));

        for (int i = 0; i < informationToSave.Length; i++)
        {
            command.Parameters["@designer_ID"].Value = informationToSave[i].designer_ID;
            command.Parameters["@designer_name"].Value = informationToSave[i].designer_name;
            command.Parameters["@designer_header"].Value = informationToSave[i].designer_header;
            command.Parameters["@designer_activated"].Value = informationToSave[i].designer_activated;
            command.Parameters["@designer_description_de"].Value = informationToSave[i].designer_description_de;
            command.Parameters["@designer_description_fr"].Value = informationToSave[i].designer_description_fr;
            command.Parameters["@designer_description_it"].Value = informationToSave[i].designer_description_it;
            command.Parameters["@designer_image_version"].Value = informationToSave[i].designer_image_version;
            command.Parameters["@designer_image_path"].Value = informationToSave[i].designer_image_path;
            command.ExecuteNonQuery();
        }

        SQLiteCommand transactionEND = new SQLiteCommand("END TRANSACTION", con);
        transactionEND.ExecuteNonQuery();
        con.Close();

    }

    /// <summary>
    /// Reads all information to a designer with the specified ID
    /// </summary>
    /// <param name="searched_ID"></param>
    /// <returns>returns an object containing all designer information</returns>
    public DesignerObject ReadDesignerInformation(int searched_ID)
    {
        // As with products, designer_ID is set before the query, so a missing row gives an object
        // with only the ID filled in.
        con.Open();
        DesignerObject returnObj = new DesignerObject();
        returnObj.designer_ID = searched_ID;
        SQLiteCommand command;
        command = con.CreateCommand();
        command.CommandText = "Select * FROM designers WHERE designer_ID = " + searched_ID + ";";

        try
        {


            using (SQLiteDataReader r = command.ExecuteReader())
            {
                // Column 0 is designer_ID and is skipped. Columns 1 to 8 map in schema order, and
                // a NULL column keeps its default.
                while (r.Read())
                {
                    if (!r.IsDBNull(1)) returnObj.designer_name = r.GetString(1);
                    if (!r.IsDBNull(2)) returnObj.designer_header = r.GetString(2);
                    if (!r.IsDBNull(3)) returnObj.designer_activated = r.GetBoolean(3);
                    if (!r.IsDBNull(4)) returnObj.designer_description_de = r.GetString(4);
                    if (!r.IsDBNull(5)) returnObj.designer_description_fr = r.GetString(5);
                    if (!r.IsDBNull(6)) returnObj.designer_description_it = r.GetString(6);
                    if (!r.IsDBNull(7)) returnObj.designer_image_version = r.GetInt32(7);
                    if (!r.IsDBNull(8)) returnObj.designer_image_path = r.GetString(8);
                }
                r.Close();
            }
        }
        catch(System.Exception e)
        {
            Debug.Log(e);
            DatabaseManager.DataBaseFatalError(con);
        }
        con.Close();

        return returnObj;
    }
    #endregion

    #region NavigationHeaderInformation
    /// <summary>
    /// Because the batch save empties navigation_info first, saving one item this way leaves that
    /// item as the only folder in the table.
    /// </summary>
    public void SaveNavigationInformation(NavigationMenuObject informationToSave)
    {
        NavigationMenuObject[] dbo = new NavigationMenuObject[1];
        dbo[0] = informationToSave;
        SaveNavigationInformation(dbo);
    }

    /// <summary>
    /// Replaces the whole folder tree. Every existing navigation_info row is deleted and the given
    /// array is inserted, all in one transaction, so an empty array leaves the table empty once the
    /// transaction ends.
    /// </summary>
    public void SaveNavigationInformation(NavigationMenuObject[] informationToSave)
    {
        con.Open();
        SQLiteCommand Starttransaction = new SQLiteCommand("BEGIN TRANSACTION", con);
        Starttransaction.ExecuteNonQuery();

        SQLiteCommand command;
        // The DELETE runs inside the transaction but before the try. A failure in the inserts
        // rolls it back together with them.
        command = new SQLiteCommand("DELETE FROM navigation_info;", con);
        command.ExecuteNonQuery();
        // Holds the statement that closes the transaction. The catch switches it to a rollback, so
        // only a loop that finishes without error commits.
        string endTransaction = "END TRANSACTION";
        try
        {
            // INSERT OR REPLACE still matters after the DELETE. If the array holds two items with
            // the same navigation_ID, the later one replaces the earlier one instead of breaking
            // the primary key.
            command = new SQLiteCommand("INSERT OR REPLACE INTO navigation_info (\tnavigation_ID," +
                                                                                "navparent_ID,folderOrder,menu_item, image_path,image_version,has3D_modell," +
                                                                                "header_de,header_fr,header_it,header_en) VALUES " +
                                                                                "(@navigation_ID, @navparent_ID, @folderOrder, @menu_item, @image_path, @image_version, @has3D_modell, @header_de, @header_fr, @header_it, @header_en);", con);

            command.Parameters.Add(new SQLiteParameter("@navigation_ID"));
            command.Parameters.Add(new SQLiteParameter("@navparent_ID"));
            command.Parameters.Add(new SQLiteParameter("@folderOrder"));
            command.Parameters.Add(new SQLiteParameter("@menu_item"));
            command.Parameters.Add(new SQLiteParameter("@image_path"));
            command.Parameters.Add(new SQLiteParameter("@image_version"));
            command.Parameters.Add(new SQLiteParameter("@has3D_modell"));
            command.Parameters.Add(new SQLiteParameter("@header_de"));
            command.Parameters.Add(new SQLiteParameter("@header_fr"));
            command.Parameters.Add(new SQLiteParameter("@header_it"));
            command.Parameters.Add(new SQLiteParameter("@header_en"));

            for (int i = 0; i < informationToSave.Length; i++)
            {
                command.Parameters["@navigation_ID"].Value = informationToSave[i].navigation_ID;
                // navparent_ID ties each folder to its parent's navigation_ID.
                // ReadTopNavigationPoints treats 0 as the top level, and ReadObjectsUnderParent
                // finds a folder's children through this value.
                command.Parameters["@navparent_ID"].Value = informationToSave[i].navparent_ID;
                command.Parameters["@folderOrder"].Value = informationToSave[i].folderOrder;
                command.Parameters["@menu_item"].Value = informationToSave[i].menu_item;
                command.Parameters["@image_path"].Value = informationToSave[i].image_path;
                command.Parameters["@image_version"].Value = informationToSave[i].image_version;
                command.Parameters["@has3D_modell"].Value = informationToSave[i].has3D_modell;
                command.Parameters["@header_de"].Value = informationToSave[i].header_de;
                command.Parameters["@header_fr"].Value = informationToSave[i].header_fr;
                command.Parameters["@header_it"].Value = informationToSave[i].header_it;
                command.Parameters["@header_en"].Value = informationToSave[i].header_en;
                command.ExecuteNonQuery();
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
            DatabaseManager.DataBaseFatalError(con);
            endTransaction = "ROLLBACK TRANSACTION";
        }
        // After a failed insert the transaction is rolled back, so the DELETE is undone as well and
        // the entries of before stay.
        SQLiteCommand EndTransaction = new SQLiteCommand(endTransaction, con);
        EndTransaction.ExecuteNonQuery();

        con.Close();
    }

    /// <summary>
    /// Reads all information to a navigationMenu with the specified ID
    /// </summary>
    /// <param name="navigationID"></param>
    /// <returns>returns an object containing all navigationMenuObject information</returns>
    public NavigationMenuObject ReadNavigationInformation(int navigationID)
    {
        // navigationID is set up front, so a missing folder still returns an object carrying that
        // ID, with all other fields at their defaults.
        con.Open();
        NavigationMenuObject returnObj = new NavigationMenuObject();
        returnObj.navigation_ID = navigationID;
        try
        { 
            SQLiteCommand command;
            command = con.CreateCommand();
            // The ID is wrapped in quotes, but SQLite applies the INTEGER affinity of
            // navigation_ID to the quoted literal, so '12' still matches the row whose ID is 12.
            command.CommandText = "Select * FROM navigation_info WHERE navigation_ID = '" + navigationID + "';";
            using (SQLiteDataReader r = command.ExecuteReader())
            {
                // Column 0 is skipped. Columns 1 to 10 follow the navigation_info schema, from
                // navparent_ID to header_en.
                while (r.Read())
                {
                    if (!r.IsDBNull(1)) returnObj.navparent_ID = r.GetInt32(1);
                    if (!r.IsDBNull(2)) returnObj.folderOrder = r.GetInt32(2);
                    if (!r.IsDBNull(3)) returnObj.menu_item = r.GetString(3);
                    if (!r.IsDBNull(4)) returnObj.image_path = r.GetString(4);
                    if (!r.IsDBNull(5)) returnObj.image_version = r.GetInt32(5);
                    if (!r.IsDBNull(6)) returnObj.has3D_modell = r.GetBoolean(6);
                    if (!r.IsDBNull(7)) returnObj.header_de = r.GetString(7);
                    if (!r.IsDBNull(8)) returnObj.header_fr = r.GetString(8);
                    if (!r.IsDBNull(9)) returnObj.header_it = r.GetString(9);
                    if (!r.IsDBNull(10)) returnObj.header_en = r.GetString(10);
                }
                r.Close();
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
            DatabaseManager.DataBaseFatalError(con);
        }

        con.Close();
        return returnObj;
    }

    #endregion

    #region NavigationLinkInformation

    /// <summary>
    /// The batch save clears navigation_products first, so saving one link this way leaves it as
    /// the only link in the table.
    /// </summary>
    public void SaveNavigationLinking(NavigationLinkObject informationToSave)
    {
        NavigationLinkObject[] dbo = new NavigationLinkObject[1];
        dbo[0] = informationToSave;
        SaveNavigationLinking(dbo);
    }

    /// <summary>
    /// Replaces all folder links. Every navigation_products row is deleted, and each given link is
    /// then inserted inside one transaction.
    /// </summary>
    public void SaveNavigationLinking(NavigationLinkObject[] informationToSave)
    {
        con.Open();
        SQLiteCommand Starttransaction = new SQLiteCommand("BEGIN TRANSACTION", con);
        Starttransaction.ExecuteNonQuery();

        SQLiteCommand command;
        // The DELETE and the inserts are committed together at END TRANSACTION. Other connections
        // therefore see either the old set of links or the new one, never a half-written mix.
        command = new SQLiteCommand("DELETE FROM navigation_products;", con);
        command.ExecuteNonQuery();

        command = new SQLiteCommand("INSERT OR REPLACE INTO navigation_products (\tlink_ID,navigation_ID,folderOrder,intern_ID,designer_ID,shop_ID) " +
                                                                                "VALUES (@link_ID,@navigation_ID,@folderOrder,@intern_ID,@designer_ID,@shop_ID);", con);
        command.Parameters.Add(new SQLiteParameter("@link_ID"));
        command.Parameters.Add(new SQLiteParameter("@navigation_ID"));
        command.Parameters.Add(new SQLiteParameter("@folderOrder"));
        command.Parameters.Add(new SQLiteParameter("@intern_ID"));
        command.Parameters.Add(new SQLiteParameter("@designer_ID"));
        command.Parameters.Add(new SQLiteParameter("@shop_ID"));

        for (int i = 0; i < informationToSave.Length; i++)
        {
            // link_ID takes AutoincrementID from the object. Since link_ID is the primary key, two
            // links in one array with the same value keep only the last one.
            command.Parameters["@link_ID"].Value = informationToSave[i].AutoincrementID;
            command.Parameters["@navigation_ID"].Value = informationToSave[i].navigation_ID;
            // folderOrder is NOT NULL and sets the order in which ReadObjectsUnderParent returns
            // the links of a folder.
            command.Parameters["@folderOrder"].Value = informationToSave[i].folderOrder;
            // intern_ID, designer_ID and shop_ID each point at one item. ReadObjectsUnderParent
            // treats 0 as no link, so one row can point at one, two or all three kinds of item.
            command.Parameters["@intern_ID"].Value = informationToSave[i].intern_ID;
            command.Parameters["@designer_ID"].Value = informationToSave[i].designer_ID;
            command.Parameters["@shop_ID"].Value = informationToSave[i].shop_ID;
            command.ExecuteNonQuery();
        }
        SQLiteCommand EndTransaction = new SQLiteCommand("END TRANSACTION", con);
        EndTransaction.ExecuteNonQuery();
        con.Close();

    }


    #endregion

    #region ShopInformation

    /// <summary>
    /// Upserts shops by shop_ID in one transaction. Unlike the navigation saves it does not clear
    /// ShopList first, so shops missing from the array stay in the table. There is no single-object
    /// overload.
    /// </summary>
    public void SaveShopInformation(ShopObject[] informationToSave)
    {
        con.Open();
        SQLiteCommand Starttransaction = new SQLiteCommand("BEGIN TRANSACTION", con);
        Starttransaction.ExecuteNonQuery();

        SQLiteCommand command;
        command = new SQLiteCommand("INSERT OR REPLACE INTO ShopList (\tshop_ID,shop_activated,shop_name_de,shop_name_fr," +
                                                                        "shop_name_it,shop_adress1,shop_adress2,shop_zip_de,shop_zip_fr,shop_zip_it,shop_tel,shop_description_de," +
                                                                        "shop_description_fr,shop_description_it,shop_lat,shop_long,mo_from,mo_to,tu_from,tu_to,we_from,we_to," +
                                                                        "th_from,th_to,fr_from,fr_to,sa_from,sa_to,shop_image_path,shop_image_version) VALUES " +
                                                                        "(@shop_ID,@shop_activated,@shop_name_de,@shop_name_fr,@shop_name_it,@shop_adress1," +
                                                                        "@shop_adress2,@shop_zip_de,@shop_zip_fr,@shop_zip_it,@shop_tel,@shop_description_de,@shop_description_fr," +
                                                                        "@shop_description_it,@shop_lat,@shop_long,@mo_from,@mo_to,@tu_from,@tu_to,@we_from,@we_to,@th_from,@th_to," +
                                                                        "@fr_from,@fr_to,@sa_from,@sa_to,@shop_image_path,@shop_image_version); ", con);

        // Adds thirty parameters, one per ShopList column, in schema order.
        command.Parameters.Add(new SQLiteParameter("@shop_ID"));
        command.Parameters.Add(new SQLiteParameter("@shop_activated"));
        command.Parameters.Add(new SQLiteParameter("@shop_name_de"));
        command.Parameters.Add(new SQLiteParameter("@shop_name_fr"));
        command.Parameters.Add(new SQLiteParameter("@shop_name_it"));
        command.Parameters.Add(new SQLiteParameter("@shop_adress1"));
        command.Parameters.Add(new SQLiteParameter("@shop_adress2"));
        command.Parameters.Add(new SQLiteParameter("@shop_zip_de"));
        command.Parameters.Add(new SQLiteParameter("@shop_zip_fr"));
        command.Parameters.Add(new SQLiteParameter("@shop_zip_it"));
        command.Parameters.Add(new SQLiteParameter("@shop_tel"));
        command.Parameters.Add(new SQLiteParameter("@shop_description_de"));
        command.Parameters.Add(new SQLiteParameter("@shop_description_fr"));
        command.Parameters.Add(new SQLiteParameter("@shop_description_it"));
        command.Parameters.Add(new SQLiteParameter("@shop_lat"));
        command.Parameters.Add(new SQLiteParameter("@shop_long"));
        command.Parameters.Add(new SQLiteParameter("@mo_from"));
        command.Parameters.Add(new SQLiteParameter("@mo_to"));
        command.Parameters.Add(new SQLiteParameter("@tu_from"));
        command.Parameters.Add(new SQLiteParameter("@tu_to"));
        command.Parameters.Add(new SQLiteParameter("@we_from"));
        command.Parameters.Add(new SQLiteParameter("@we_to"));
        command.Parameters.Add(new SQLiteParameter("@th_from"));
        command.Parameters.Add(new SQLiteParameter("@th_to"));
        command.Parameters.Add(new SQLiteParameter("@fr_from"));
        command.Parameters.Add(new SQLiteParameter("@fr_to"));
        command.Parameters.Add(new SQLiteParameter("@sa_from"));
        command.Parameters.Add(new SQLiteParameter("@sa_to"));
        command.Parameters.Add(new SQLiteParameter("@shop_image_path"));
        command.Parameters.Add(new SQLiteParameter("@shop_image_version"));

        for (int i = 0; i < informationToSave.Length; i++)
        {

            command.Parameters["@shop_ID"].Value = informationToSave[i].shop_ID;
            command.Parameters["@shop_activated"].Value = informationToSave[i].shop_activated;
            command.Parameters["@shop_name_de"].Value = informationToSave[i].shop_name_de;
            command.Parameters["@shop_name_fr"].Value = informationToSave[i].shop_name_fr;
            command.Parameters["@shop_name_it"].Value = informationToSave[i].shop_name_it;
            command.Parameters["@shop_adress1"].Value = informationToSave[i].shop_adress1;
            command.Parameters["@shop_adress2"].Value = informationToSave[i].shop_adress2;
            command.Parameters["@shop_zip_de"].Value = informationToSave[i].shop_zip_de;
            command.Parameters["@shop_zip_fr"].Value = informationToSave[i].shop_zip_fr;
            command.Parameters["@shop_zip_it"].Value = informationToSave[i].shop_zip_it;
            command.Parameters["@shop_tel"].Value = informationToSave[i].shop_tel;
            command.Parameters["@shop_description_de"].Value = informationToSave[i].shop_description_de;
            command.Parameters["@shop_description_fr"].Value = informationToSave[i].shop_description_fr;
            command.Parameters["@shop_description_it"].Value = informationToSave[i].shop_description_it;
            // Latitude and longitude go into REAL columns. ReadShopInformation and
            // ReadShopLocations read them back with GetFloat.
            command.Parameters["@shop_lat"].Value = informationToSave[i].shop_lat;
            command.Parameters["@shop_long"].Value = informationToSave[i].shop_long;
            // The from/to pairs, mo through sa, are stored as text exactly as given; no time
            // format is checked here.
            command.Parameters["@mo_from"].Value = informationToSave[i].mo_from;
            command.Parameters["@mo_to"].Value = informationToSave[i].mo_to;
            command.Parameters["@tu_from"].Value = informationToSave[i].tu_from;
            command.Parameters["@tu_to"].Value = informationToSave[i].tu_to;
            command.Parameters["@we_from"].Value = informationToSave[i].we_from;
            command.Parameters["@we_to"].Value = informationToSave[i].we_to;
            command.Parameters["@th_from"].Value = informationToSave[i].th_from;
            command.Parameters["@th_to"].Value = informationToSave[i].th_to;
            command.Parameters["@fr_from"].Value = informationToSave[i].fr_from;
            command.Parameters["@fr_to"].Value = informationToSave[i].fr_to;
            command.Parameters["@sa_from"].Value = informationToSave[i].sa_from;
            command.Parameters["@sa_to"].Value = informationToSave[i].sa_to;
            command.Parameters["@shop_image_path"].Value = informationToSave[i].shop_image_path;
            command.Parameters["@shop_image_version"].Value = informationToSave[i].shop_image_version;


            command.ExecuteNonQuery();
        }

        SQLiteCommand EndTransaction = new SQLiteCommand("END TRANSACTION", con);
        EndTransaction.ExecuteNonQuery();
        con.Close();
    }



    /// <summary>
    /// Reads all information to a shop with the specified ID
    /// </summary>
    /// <param name="searched_ID"></param>
    /// <returns>returns an object containing all shop information</returns>
    public ShopObject ReadShopInformation(int searched_ID)
    {
        // shop_ID is set before the query, so an unknown ID returns an object with only that field
        // filled.
        con.Open();
        ShopObject returnObj = new ShopObject();
        returnObj.shop_ID = searched_ID;
        try
        { 
            SQLiteCommand command;
            command = con.CreateCommand();
            // As in ReadNavigationInformation, the quoted ID still matches through the INTEGER
            // affinity of shop_ID.
            command.CommandText = "Select * FROM ShopList WHERE shop_ID = '" + searched_ID + "';";
            using (SQLiteDataReader r = command.ExecuteReader())
            {
                // Columns 1 to 29 map in ShopList order. Column 0 is skipped because shop_ID is
                // already set.
                while (r.Read())
                {
                    if (!r.IsDBNull(1)) returnObj.shop_activated = r.GetBoolean(1);
                    if (!r.IsDBNull(2)) returnObj.shop_name_de = r.GetString(2);
                    if (!r.IsDBNull(3)) returnObj.shop_name_fr = r.GetString(3);
                    if (!r.IsDBNull(4)) returnObj.shop_name_it = r.GetString(4);
                    if (!r.IsDBNull(5)) returnObj.shop_adress1 = r.GetString(5);
                    if (!r.IsDBNull(6)) returnObj.shop_adress2 = r.GetString(6);
                    if (!r.IsDBNull(7)) returnObj.shop_zip_de = r.GetString(7);
                    if (!r.IsDBNull(8)) returnObj.shop_zip_fr = r.GetString(8);
                    if (!r.IsDBNull(9)) returnObj.shop_zip_it = r.GetString(9);
                    if (!r.IsDBNull(10)) returnObj.shop_tel = r.GetString(10);
                    if (!r.IsDBNull(11)) returnObj.shop_description_de = r.GetString(11);
                    if (!r.IsDBNull(12)) returnObj.shop_description_fr = r.GetString(12);
                    if (!r.IsDBNull(13)) returnObj.shop_description_it = r.GetString(13);
                    // shop_lat and shop_long are REAL columns read as float, so the returned
                    // object holds them only in single precision.
                    if (!r.IsDBNull(14)) returnObj.shop_lat = r.GetFloat(14);
                    if (!r.IsDBNull(15)) returnObj.shop_long = r.GetFloat(15);
                    if (!r.IsDBNull(16)) returnObj.mo_from = r.GetString(16);
                    if (!r.IsDBNull(17)) returnObj.mo_to = r.GetString(17);
                    if (!r.IsDBNull(18)) returnObj.tu_from = r.GetString(18);
                    if (!r.IsDBNull(19)) returnObj.tu_to = r.GetString(19);
                    if (!r.IsDBNull(20)) returnObj.we_from = r.GetString(20);
                    if (!r.IsDBNull(21)) returnObj.we_to = r.GetString(21);
                    if (!r.IsDBNull(22)) returnObj.th_from = r.GetString(22);
                    if (!r.IsDBNull(23)) returnObj.th_to = r.GetString(23);
                    if (!r.IsDBNull(24)) returnObj.fr_from = r.GetString(24);
                    if (!r.IsDBNull(25)) returnObj.fr_to = r.GetString(25);
                    if (!r.IsDBNull(26)) returnObj.sa_from = r.GetString(26);
                    if (!r.IsDBNull(27)) returnObj.sa_to = r.GetString(27);
                    if (!r.IsDBNull(28)) returnObj.shop_image_path = r.GetString(28);
                    if (!r.IsDBNull(29)) returnObj.shop_image_version = r.GetInt32(29);

                }
                r.Close();
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
            DatabaseManager.DataBaseFatalError(con);
        }
        con.Close();

        return returnObj;
    }

    /// <summary>
    /// Returns all Shop IDs and their linked coordinates
    /// </summary>
    /// <returns>An Array of Shop objects, which contain only the shop ID and the coordinations</returns>
    public ShopObject[] ReadShopLocations()
    {
        // Returns one ShopObject for each row in ShopList with only shop_ID, shop_lat and
        // shop_long filled, whatever shop_activated holds. An empty table gives an empty array.
        con.Open();

        List<ShopObject> returnObj = new List<ShopObject>();

        try
        { 
            SQLiteCommand command = new SQLiteCommand("SELECT shop_ID, shop_lat, shop_long FROM ShopList", con);
            command.ExecuteNonQuery();

            // counter equals returnObj.Count before each Add, so returnObj[counter] addresses the
            // object that was just appended.
            int counter = 0;

            using (SQLiteDataReader r = command.ExecuteReader())
            {
                while (r.Read())
                {
                    returnObj.Add(new ShopObject());
                    returnObj[counter].shop_ID = r.GetInt32(0);
                    returnObj[counter].shop_lat = r.GetFloat(1);
                    returnObj[counter].shop_long = r.GetFloat(2);
                    counter++;
                }
                r.Close();
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
            DatabaseManager.DataBaseFatalError(con);
        }

        con.Close();

        return returnObj.ToArray();
    }
    #endregion

    #region Data for App

    /// <summary>
    /// Builds the list for an opened folder in two groups: first the items linked to it in
    /// navigation_products, then its child folders from navigation_info, each group in folderOrder.
    /// Only activated products, designers and shops are included, and every entry needs a non-empty
    /// image path.
    /// </summary>
    public NavigationPoint[] ReadObjectsUnderParent(string language, int NavigationID)
    {
        con.Open();

        string navigationLanguage = language;
        string productLanguage = language;
        // Folder headers also exist in en, but product headers and shop names exist only in de, fr
        // and it, so the two languages fall back separately. "en" keeps en for folders and uses de
        // for products and shops, while an unknown code such as "es" becomes en and de.
        if (navigationLanguage != "de" && navigationLanguage != "fr" && navigationLanguage != "it" && navigationLanguage != "en") navigationLanguage = "en";
        if (productLanguage != "de" && productLanguage != "fr" && productLanguage != "it") productLanguage = "de";

        List<NavigationPoint> returnObj = new List<NavigationPoint>();

        // Parameterized by folder ID. Each returned row holds up to three targets, and a 0 in one
        // of its columns means that kind of item is not linked.
        SQLiteCommand commandLinking = new SQLiteCommand("Select intern_ID, designer_ID, shop_ID FROM navigation_products WHERE navigation_ID = @NavigationID ORDER BY folderOrder", con);
        commandLinking.Parameters.Add(new SQLiteParameter("@NavigationID"));
        commandLinking.Parameters["@NavigationID"].Value = NavigationID;

        // The language is spliced into the column name, which works because productLanguage has
        // been narrowed to de, fr or it. product_activated has numeric affinity, so the quoted '1'
        // compares as the number 1.
        SQLiteCommand commandProduct = new SQLiteCommand("Select ID_intern, product_header_" + productLanguage + ", image_path, image_version FROM ProductList WHERE ID_intern = @intern_ID AND product_activated = '1'", con);
        commandProduct.Parameters.Add(new SQLiteParameter("@intern_ID"));

        // designer_header has no language variants, so a designer shows the same header in every
        // language.
        SQLiteCommand commandDesigner = new SQLiteCommand("Select designer_ID, designer_header, designer_image_path, designer_image_version FROM designers WHERE designer_ID = @designer_ID AND designer_activated = '1'", con);
        commandDesigner.Parameters.Add(new SQLiteParameter("@designer_ID"));

        // Shops use shop_name in the product language as their header, with the same '1'
        // activation check as products.
        SQLiteCommand commandShop = new SQLiteCommand("Select shop_ID, shop_name_" + productLanguage + ", shop_image_path, shop_image_version FROM ShopList WHERE shop_ID = @shop_ID AND shop_activated = '1';", con);
        commandShop.Parameters.Add(new SQLiteParameter("@shop_ID"));

        try
        { 

            // counter mirrors returnObj.Count. It advances only when a point is added, so rows
            // skipped for a missing image leave no gaps.
            int counter = 0;

            // The inner readers run while rLinking is still open on the same connection, and each
            // inner reader is closed before the next link row is read.
            using (SQLiteDataReader rLinking = commandLinking.ExecuteReader())
            {
                while (rLinking.Read())
                {
                    // Within one link row the order is designer, then product, then shop. A row
                    // with all three IDs set therefore adds up to three points in that order
                    // before the next row is read.
                    if (rLinking.GetInt32(1) != 0)
                    {
                        // The prepared command is reused for every link; only its parameter value
                        // changes.
                        commandDesigner.Parameters["@designer_ID"].Value = rLinking.GetInt32(1);
                        using (SQLiteDataReader r = commandDesigner.ExecuteReader())
                        {
                            while (r.Read())
                            {
                                //NavigationPoints without image aren't shown in the app!
                                if (r.IsDBNull(2) || r.GetString(2) == string.Empty) continue;

                                returnObj.Add(new NavigationPoint());
                                // idToOpen holds the designer_ID, and linkedObject tells the
                                // caller which table that ID belongs to.
                                returnObj[counter].idToOpen = r.GetInt32(0);
                                if (!r.IsDBNull(1)) returnObj[counter].header = r.GetString(1);
                                returnObj[counter].imgPath = r.GetString(2);
                                returnObj[counter].imgVersion = r.GetInt32(3);
                                returnObj[counter].linkedObject = LinkedObj.Designer;
                                counter++;
                            }
                            r.Close();
                        }
                    }

                    // A product that is not activated or does not exist returns no row, so its
                    // link adds nothing.
                    if (rLinking.GetInt32(0) != 0)
                    {
                        commandProduct.Parameters["@intern_ID"].Value = rLinking.GetInt32(0);
                        using (SQLiteDataReader r = commandProduct.ExecuteReader())
                        {
                            while (r.Read())
                            {
                                //NavigationPoints without image aren't shown in the app!
                                if (r.IsDBNull(2) || r.GetString(2) == string.Empty) continue;

                                returnObj.Add(new NavigationPoint());
                                returnObj[counter].idToOpen = r.GetInt32(0);
                                if (!r.IsDBNull(1)) returnObj[counter].header = r.GetString(1);
                                returnObj[counter].imgPath = r.GetString(2);
                                returnObj[counter].imgVersion = r.GetInt32(3);
                                returnObj[counter].linkedObject = LinkedObj.Product;
                                counter++;
                            }
                            r.Close();
                        }
                    }

                    // Shop links follow the same pattern. An inactive or unknown shop adds no
                    // point.
                    if (rLinking.GetInt32(2) != 0)
                    {
                        commandShop.Parameters["@shop_ID"].Value = rLinking.GetInt32(2);
                        using (SQLiteDataReader r = commandShop.ExecuteReader())
                        {
                            while (r.Read())
                            {
                                //NavigationPoints without image aren't shown in the app!
                                if (r.IsDBNull(2) || r.GetString(2) == string.Empty) continue;

                                returnObj.Add(new NavigationPoint());
                                returnObj[counter].idToOpen = r.GetInt32(0);
                                if (!r.IsDBNull(1)) returnObj[counter].header = r.GetString(1);
                                returnObj[counter].imgPath = r.GetString(2);
                                returnObj[counter].imgVersion = r.GetInt32(3);
                                returnObj[counter].linkedObject = LinkedObj.Shop;
                                counter++;
                            }
                            r.Close();
                        }
                    }
                }
                rLinking.Close();
            }


            // Child folders come after all linked items whatever their folderOrder values are,
            // because they are read in a second query. For example, a child folder with
            // folderOrder 0 still follows links with folderOrder 1 and 2.
            commandLinking = new SQLiteCommand("Select navigation_ID, header_" + navigationLanguage + ", image_path, image_version FROM navigation_info WHERE navparent_ID = @NavigationID ORDER BY folderOrder", con);
            commandLinking.Parameters.Add(new SQLiteParameter("@NavigationID"));
            commandLinking.Parameters["@NavigationID"].Value = NavigationID;

            using (SQLiteDataReader r = commandLinking.ExecuteReader())
            {
                while (r.Read())
                {
                    //NavigationPoints without image aren't shown in the app!
                    if (r.IsDBNull(2) || r.GetString(2) == string.Empty) continue;

                    returnObj.Add(new NavigationPoint());
                    returnObj[counter].idToOpen = r.GetInt32(0);
                    if (!r.IsDBNull(1)) returnObj[counter].header = r.GetString(1);
                    returnObj[counter].imgPath = r.GetString(2);
                    returnObj[counter].imgVersion = r.GetInt32(3);
                    // idToOpen is the child's navigation_ID, which is the value this method takes
                    // as NavigationID to list that folder's own contents.
                    returnObj[counter].linkedObject = LinkedObj.Navigation;
                    counter++;
                }
                r.Close();
            }
        }
        catch (System.Exception e)
        {
            // After the error is reported, the points gathered before the failure are still
            // returned.
            Debug.Log(e);
            DatabaseManager.DataBaseFatalError(con);
        }

        con.Close();

        return returnObj.ToArray();
    }

    /// <summary>
    /// Follows the same two-stage walk as ReadObjectsUnderParent, narrowed to 3D content: only
    /// linked products that have a model path, and only child folders flagged has3D_modell.
    /// Designer and shop links are ignored.
    /// </summary>
    public NavigationPoint[] ReadObjectsUnderParentWith3dModell(string language, int NavigationID)
    {
        con.Open();

        string navigationLanguage = language;
        string productLanguage = language;
        // Uses the same separate fallbacks as ReadObjectsUnderParent: folders go to en, products
        // to de.
        if (navigationLanguage != "de" && navigationLanguage != "fr" && navigationLanguage != "it" && navigationLanguage != "en") navigationLanguage = "en";
        if (productLanguage != "de" && productLanguage != "fr" && productLanguage != "it") productLanguage = "de";

        List<NavigationPoint> returnObj = new List<NavigationPoint>();
        
        SQLiteCommand commandLinking = new SQLiteCommand("Select intern_ID, designer_ID, shop_ID FROM navigation_products WHERE navigation_ID = @NavigationID ORDER BY folderOrder", con);
        commandLinking.Parameters.Add(new SQLiteParameter("@NavigationID"));
        commandLinking.Parameters["@NavigationID"].Value = NavigationID;

        // modell_path IS NOT NULL is filtered in SQL. The empty-string case is checked in the loop
        // below on column 4.
        SQLiteCommand commandProduct = new SQLiteCommand("Select ID_intern, product_header_" + productLanguage + ", image_path, image_version, modell_path FROM ProductList WHERE ID_intern = @intern_ID AND product_activated = '1' AND modell_path IS NOT NULL", con);
        commandProduct.Parameters.Add(new SQLiteParameter("@intern_ID"));
        // Declared outside the try but used the same way, as the index of the next point to add.
        int counter = 0;
        try
        {
            using (SQLiteDataReader rLinking = commandLinking.ExecuteReader())
            {
                while (rLinking.Read())
                {
                    // we only want products
                    if (rLinking.GetInt32(0) != 0)
                    {
                        commandProduct.Parameters["@intern_ID"].Value = rLinking.GetInt32(0);
                        using (SQLiteDataReader r = commandProduct.ExecuteReader())
                        {
                            while (r.Read())
                            {
                                //NavigationPoints without image aren't shown in the app!
                                if (r.IsDBNull(2) || r.GetString(2) == string.Empty || r.GetString(4) == string.Empty) continue;

                                returnObj.Add(new NavigationPoint());
                                returnObj[counter].idToOpen = r.GetInt32(0);
                                if (!r.IsDBNull(1)) returnObj[counter].header = r.GetString(1);
                                returnObj[counter].imgPath = r.GetString(2);
                                returnObj[counter].imgVersion = r.GetInt32(3);
                                returnObj[counter].linkedObject = LinkedObj.Product;
                                counter++;
                            }
                            r.Close();
                        }
                    }
                }
                rLinking.Close();
            }
            // has3D_modell = '1' keeps only folders flagged for 3D content. Whether such a folder
            // really contains matching products is not checked here.
            SQLiteCommand commandNavigation = new SQLiteCommand("Select navigation_ID, header_" + navigationLanguage + ", image_path, image_version FROM navigation_info WHERE navparent_ID = @NavigationID AND has3D_modell = '1' ORDER BY folderOrder", con);
            commandNavigation.Parameters.Add(new SQLiteParameter("@NavigationID"));
            commandNavigation.Parameters["@NavigationID"].Value = NavigationID;

            using (SQLiteDataReader r = commandNavigation.ExecuteReader())
            {
                while (r.Read())
                {
                    //NavigationPoints without image aren't shown in the app!
                    if (r.IsDBNull(2) || r.GetString(2) == string.Empty) continue;

                    returnObj.Add(new NavigationPoint());
                    returnObj[counter].idToOpen = r.GetInt32(0);
                    if (!r.IsDBNull(1)) returnObj[counter].header = r.GetString(1);
                    returnObj[counter].imgPath = r.GetString(2);
                    returnObj[counter].imgVersion = r.GetInt32(3);
                    returnObj[counter].linkedObject = LinkedObj.Navigation;
                    counter++;
                }
                r.Close();
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
            DatabaseManager.DataBaseFatalError(con);
        }

        con.Close();

        return returnObj.ToArray();
    }


    /// <summary>
    /// Wraps the single category in a one-element array for the overload below.
    /// </summary>
    public NavigationPoint[] ReadTopNavigationPoints(string language, string category)
    {
        string[] categoryToSearch = new string[1];
        categoryToSearch[0] = category;

        return ReadTopNavigationPoints(language, categoryToSearch);
    }

    /// <summary>
    /// Lists top-level folders, those with navparent_ID 0, whose menu_item equals any of the given
    /// categories, in folderOrder. Unlike the other list methods, it does not skip rows with an
    /// empty image path.
    /// </summary>
    public NavigationPoint[] ReadTopNavigationPoints(string language, string[] category)
    {
        con.Open();

        // Only the folder language is needed here, and an unknown code falls back to en.
        if (language != "de" && language != "fr" && language != "it" && language != "en") language = "en";


        List<NavigationPoint> returnObj = new List<NavigationPoint>();

        // One Inspiration entry anywhere in the array blanks the header of every returned point,
        // not just the header of that category's folders.
        bool showCategoryName = true;

        string categoryString = string.Empty;

        // Builds the OR clause from the last index down, so {"A", "Inspiration"} gives "menu_item
        // = @category1 OR menu_item = @category0". Only placeholder names enter the SQL text; the
        // category strings are bound as parameters below.
        for (int i = category.Length -1; i > -1; i--)
        {
            if (category[i] == "Inspiration") showCategoryName = false;

            categoryString += "menu_item = @category" + i;
            if (i > 0) categoryString += " OR ";
        }


        // The language is spliced into the column name only after the check above has limited it
        // to de, fr, it or en.
        SQLiteCommand command = new SQLiteCommand("SELECT navigation_ID, header_" + language + ",image_path, image_version FROM navigation_info WHERE navparent_ID = '0' AND (" + categoryString + ") ORDER BY folderOrder", con);
        // Binds each category to the placeholder with its own index. Matching by name means the
        // binding order does not have to follow the order of the OR clause.
        for (int i = 0; i < category.Length; i++)
        {
            command.Parameters.Add(new SQLiteParameter("@category" + i, category[i]));
        }

        // Index of the next point to add, kept equal to returnObj.Count.
        int counter = 0;

        try
        { 
            using (SQLiteDataReader r = command.ExecuteReader())
            {
                while (r.Read())
                {
                    returnObj.Add(new NavigationPoint());
                    returnObj[counter].idToOpen = r.GetInt32(0);
                    if (showCategoryName) returnObj[counter].header = r.GetString(1);
                    else returnObj[counter].header = string.Empty;
                    returnObj[counter].imgPath = r.GetString(2);
                    returnObj[counter].imgVersion = r.GetInt32(3);
                    returnObj[counter].linkedObject = LinkedObj.Navigation;
                    counter++;
                }
                r.Close();
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
            DatabaseManager.DataBaseFatalError(con);
        }

        // Database is not initialized
        if(returnObj.Count <1)
            DatabaseManager.DataBaseFatalError(con);

        // The connection is closed even after the fatal-error call, just as on the catch paths of
        // the other readers.
        con.Close();
        return returnObj.ToArray();
    }



    #endregion
}
