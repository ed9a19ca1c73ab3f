-- Switches the external document server on and points the external adapter (part 004) at the stand-in of
-- stubs/DmsServer as ./start.sh starts it (127.0.0.1:7001); the tests start their own on another port.
-- Load it after lanvavan.sql: mysql -h 127.0.0.1 -u lanvavan -pLanvaVan-2026 lanvavan < tests/data/external_dms.sql
-- The product id is written with its quotes, as the URL builder puts it into the search unquoted.
INSERT INTO setting (name, `user`, user_creation, time_creation) VALUES ('LanvaVan.Documents.ExternalDms', NULL, 1, NOW());
INSERT INTO setting_data (setting, array_index, value, user_creation, time_creation) VALUES (LAST_INSERT_ID(), 0, '1', 1, NOW());
INSERT INTO setting (name, `user`, user_creation, time_creation) VALUES ('LanvaVan.Documents.ExternalDms.BaseUri', NULL, 1, NOW());
INSERT INTO setting_data (setting, array_index, value, user_creation, time_creation) VALUES (LAST_INSERT_ID(), 0, 'http://127.0.0.1:7001', 1, NOW());
INSERT INTO setting (name, `user`, user_creation, time_creation) VALUES ('LanvaVan.Documents.ExternalDms.ProductId', NULL, 1, NOW());
INSERT INTO setting_data (setting, array_index, value, user_creation, time_creation) VALUES (LAST_INSERT_ID(), 0, '"STARKE LanvaVan"', 1, NOW());
INSERT INTO setting (name, `user`, user_creation, time_creation) VALUES ('LanvaVan.Documents.ExternalDms.ClientName', NULL, 1, NOW());
INSERT INTO setting_data (setting, array_index, value, user_creation, time_creation) VALUES (LAST_INSERT_ID(), 0, 'lanvaVan1', 1, NOW());
INSERT INTO setting (name, `user`, user_creation, time_creation) VALUES ('LanvaVan.Documents.ExternalDms.Login', NULL, 1, NOW());
INSERT INTO setting_data (setting, array_index, value, user_creation, time_creation) VALUES (LAST_INSERT_ID(), 0, 'lanvavan', 1, NOW());
INSERT INTO setting (name, `user`, user_creation, time_creation) VALUES ('LanvaVan.Documents.ExternalDms.Password', NULL, 1, NOW());
INSERT INTO setting_data (setting, array_index, value, user_creation, time_creation) VALUES (LAST_INSERT_ID(), 0, 'Dms-2026', 1, NOW());
INSERT INTO setting (name, `user`, user_creation, time_creation) VALUES ('LanvaVan.Documents.ExternalDms.LookupId.Kreditoren', NULL, 1, NOW());
INSERT INTO setting_data (setting, array_index, value, user_creation, time_creation) VALUES (LAST_INSERT_ID(), 0, '1', 1, NOW());
INSERT INTO setting (name, `user`, user_creation, time_creation) VALUES ('LanvaVan.Documents.ExternalDms.LookupId.Kostenstellen', NULL, 1, NOW());
INSERT INTO setting_data (setting, array_index, value, user_creation, time_creation) VALUES (LAST_INSERT_ID(), 0, '2', 1, NOW());
