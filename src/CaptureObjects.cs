/*
 * Opens a SQLite database in the documents folder and runs a fixed chain of coroutines: make sure
 * the SavedScenes table exists and log its row count, insert a 'MyScene' row, delete
 * 'SpecialSzene' rows, then log every 'MyScene' row. Each step disposes the shared command and
 * builds the next one on the same open connection. It then yields once with a zero-second wait
 * before starting the following step.
 */
using UnityEngine;
using System.Collections;
using System.Data.SQLite;
using System;

public class CaptureObjects : MonoBehaviour
{
    SQLiteConnection con;
    SQLiteCommand cmd;

    void Start() {
        string path = FileManager.documentPath + "/gamedata.db";
        // The connection is only built here; SetupDatabase opens it, so every later step depends
        // on that coroutine having run first.
        con = new SQLiteConnection("Data Source = " + path + ";Version=3;New=False;Compress=False;");
        StartCoroutine(SetupDatabase());
    }


    IEnumerator SetupDatabase() {
        con.Open();

        cmd = con.CreateCommand();
        // IF NOT EXISTS lets the setup run on every launch without failing on an existing table.
        cmd.CommandText = "CREATE TABLE IF NOT EXISTS SavedScenes(id INTEGER PRIMARY KEY, SceneName TEXT, SceneScale REAL);";
        cmd.ExecuteNonQuery();

        cmd.CommandText = "SELECT COUNT(*) FROM SavedScenes;";
        // ExecuteScalar returns the count boxed as an object, so Convert is used to get an int.
        int result = Convert.ToInt32(cmd.ExecuteScalar());
        Debug.Log(result);

        yield return new WaitForSeconds(0);
        StartCoroutine(WriteToTheDB());
    }

    IEnumerator WriteToTheDB() {
        cmd.Dispose();
        // The insert leaves SceneScale null, and nothing in the chain deletes 'MyScene', so each
        // launch adds one more such row.
        cmd = CreateTableInsertCommand(con);
        cmd.ExecuteNonQuery();

        yield return new WaitForSeconds(0);
        StartCoroutine(DeleteFromDB());
    }

    IEnumerator ReadFromDB() {
        cmd.Dispose();
        cmd = con.CreateCommand();
        cmd.CommandText = "SELECT * FROM SavedScenes WHERE SceneName = 'MyScene'";

        using (SQLiteDataReader reader = cmd.ExecuteReader()) {
            while (reader.Read()) {
                Debug.Log(string.Format("ID = {0}, SceneName = {1} ScaneScale = {2}",
                                        reader[0], reader[1], reader[2]));
            }
        }

        yield return new WaitForSeconds(0);
    }

    IEnumerator DeleteFromDB() {
        cmd.Dispose();
        cmd = DeleteCommand(con);
        cmd.ExecuteNonQuery();

        yield return new WaitForSeconds(0);
        StartCoroutine(ReadFromDB());
    }

    SQLiteCommand DeleteCommand(SQLiteConnection conn) {
        SQLiteCommand mycmd = conn.CreateCommand();
        mycmd.CommandText = "DELETE FROM SavedScenes WHERE SceneName = 'SpecialSzene';";
        return mycmd;
    }

    SQLiteCommand CreateTableInsertCommand(SQLiteConnection conn) {
        SQLiteCommand mycmd = conn.CreateCommand();
        mycmd.CommandText = "INSERT INTO SavedScenes (SceneName) VALUES ('MyScene');";
        return mycmd;
    }

    SQLiteCommand CreateTableInsertSpecialCommand(SQLiteConnection conn) {
        SQLiteCommand mycmd = conn.CreateCommand();
        mycmd.CommandText = "UPDATE SavedScenes SET SceneScale = 2 WHERE SceneName = 'MyScene'";
        return mycmd;
    }

    /// <summary>
    /// cmd holds only the last command created; each step disposes the one before. Runs when the
    /// object goes, with its scene or at quit.
    /// </summary>
    void OnDestroy() {
        if (con != null) {
            con.Close();
            con.Dispose();
        }

        if (cmd != null) {
            cmd.Dispose();
        }
    }
}
