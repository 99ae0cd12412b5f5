-- Example data for the SQL Server stand-in (SQLite): the tables that stubs/monitor.json reads.
DROP TABLE IF EXISTS server_info;
CREATE TABLE server_info (version TEXT, server_name TEXT);
INSERT INTO server_info VALUES ('15.0.2000.5', 'standin-sql01');

DROP TABLE IF EXISTS databases;
CREATE TABLE databases (name TEXT);
INSERT INTO databases VALUES ('master'), ('sales'), ('inventory');

DROP TABLE IF EXISTS db_stats;
CREATE TABLE db_stats (db_name TEXT, data_kb INTEGER, log_kb INTEGER, active_sessions INTEGER, state TEXT);
INSERT INTO db_stats VALUES
  ('master', 8192, 2048, 3, 'ONLINE'),
  ('sales', 524288, 65536, 12, 'ONLINE'),
  ('inventory', 131072, 16384, NULL, 'RECOVERING');

DROP TABLE IF EXISTS perf_counters;
CREATE TABLE perf_counters (counter_name TEXT, cntr_value TEXT);
INSERT INTO perf_counters VALUES
  ('Batch Requests/sec', '120'),
  ('Page life expectancy', '3600'),
  ('Lock Waits/sec', '-1');
