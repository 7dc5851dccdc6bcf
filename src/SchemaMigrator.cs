/*
 * Brings the SQLite schema up to version 16 through BaseRepository helpers. A missing database
 * gets the full schema and a version record of 16. A database that needs a rebuild is deleted and
 * migrated again. Otherwise the stored version is read, each numbered step from that version up to
 * 15 runs in turn, and then the new version is recorded. Every exception inside MigrateAsync is
 * swallowed, so callers see completion whether or not the steps succeeded.
 */
using Dapper;
using System;
using System.Data.SQLite;
using System.Threading.Tasks;

internal sealed class SchemaMigrator : BaseRepository
{
	/// <summary>
	/// Target version. The new-database branch records it directly, and the step chain below ends
	/// at this value, so the two have to move together.
	/// </summary>
	private readonly int currently_installed = 16;

	public SchemaMigrator()
	{

	}


	public async Task MigrateAsync()
	{
		using (SQLiteConnection _db = CreateConnection())
		{
			try
			{
				if (!DatabaseExists())
				{
					CreateSchema();
					await ExecuteAsync(StringTable.Get(-2033463620) + currently_installed.ToString() + StringTable.Get(-2033463646), null);
					return;
				}

				if (RequiresRebuild())
				{
					Migrate();
					return;
				}

				int latest = _db.ExecuteScalar<int>(StringTable.Get(-2033463659));  //SequenceId of latest updates 

				if (currently_installed == latest)
				{
					return;
				}

				// A stored version of 0 is handled like 1, so such a database runs every step
				// starting from the first block.
				if (latest == 0)
				{
					latest = latest + 1;
				}

				// Each block increments latest, so the blocks chain: a database at version 3 runs
				// blocks 3 through 15 and ends at 16. A version above 16 or below 0 matches no
				// block and is written back unchanged.
				if (latest == 1)
				{
					await ExecuteAsync(StringTable.Get(-2033463553), null);
					await ExecuteAsync(StringTable.Get(-2033463509), null);
					await ExecuteAsync(StringTable.Get(-2033463471), null);
					latest++;
				}

				if (latest == 2)
				{
					await ExecuteAsync(StringTable.Get(-2033463422), null);
					latest++;
				}

				if (latest == 3)
				{
					await ExecuteAsync(StringTable.Get(-2033465307), null);
					await ExecuteAsync(StringTable.Get(-2033465256), null);
					await ExecuteAsync(StringTable.Get(-2033465211), null);
					await ExecuteAsync(StringTable.Get(-2033465030), null);
					latest++;
				}

				if (latest == 4)
				{
					await ExecuteAsync(StringTable.Get(-2033464969), null);
					latest++;
				}

				if (latest == 5)
				{
					await ExecuteAsync(StringTable.Get(-2033464923), null);
					latest++;
				}

				if (latest == 6)
				{
					await ExecuteAsync(StringTable.Get(-2033464853), null);
					await ExecuteAsync(StringTable.Get(-2033464800), null);
					latest++;
				}

				if (latest == 7)
				{
					await ExecuteAsync(StringTable.Get(-2033464755), null);
					await ExecuteAsync(StringTable.Get(-2033464700), null);
					latest++;
				}

				if (latest == 8)
				{
					await ExecuteAsync(StringTable.Get(-2033464624), null);
					latest++;
				}

				if (latest == 9)
				{
					await ExecuteAsync(StringTable.Get(-2033464569), null);
					latest++;
				}

				if (latest == 10)
				{
					await ExecuteAsync(StringTable.Get(-2033464397), null);
					await ExecuteAsync(StringTable.Get(-2033464338), null);
					latest++;
				}

				if (latest == 11)
				{
					await ExecuteAsync(StringTable.Get(-2033466333), null);
					await ExecuteAsync(StringTable.Get(-2033466287), null);
					await ExecuteAsync(StringTable.Get(-2033466230), null);
					latest++;
				}

				if (latest == 12)
				{
					await ExecuteAsync(StringTable.Get(-2033466050), null);
					await ExecuteAsync(StringTable.Get(-2033465999), null);
					await ExecuteAsync(StringTable.Get(-2033465943), null);
					latest++;
				}

				if (latest == 13)
				{
					await ExecuteAsync(StringTable.Get(-2033465884), null);
					latest++;
				}

				if (latest == 14)
				{
					// A SQLiteException from this statement is ignored so the second statement of
					// step 14 still runs; any other exception goes to the outer catch.
					try
					{
						await ExecuteAsync(StringTable.Get(-2033465835), null);
					}
					catch (SQLiteException)
					{
					}

					await ExecuteAsync(StringTable.Get(-2033465786), null);
					latest++;
				}

				if (latest == 15)
				{
					await ExecuteAsync(StringTable.Get(-2033465713), null);
					latest++;
				}

				// Reached only when every step succeeded. A failure jumps to the outer catch and
				// skips this write.
				await ExecuteAsync(StringTable.Get(-2033463620) + latest.ToString() + StringTable.Get(-2033463646), null);
			}
			catch (Exception)
			{
			}
		}
	}

	public void Migrate()
	{
		try
		{
			// Deletes the database, then reruns MigrateAsync from its first check. An exception
			// from DeleteDatabase surfaces as a new Exception without a message.
			DeleteDatabase();
			MigrateAsync();
		}
		catch
		{
			throw new Exception();
		}
	}
}
