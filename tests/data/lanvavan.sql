-- Data to try the program and for the tests: two clients with account types and accounts (some locked,
-- some open items, some tagged for the export to the external document server), booked circles over
-- 2025 and 2026 (one of them cancelled) and two drafts.
-- Load it into a database that the program has brought up to date: mysql -h 127.0.0.1 -u lanvavan -p lanvavan < tests/data/lanvavan.sql
INSERT INTO accounting_unit (id, number, name, description, currency_symbol, decimals, is_default, user_creation, time_creation) VALUES
  (1, 'EUR', 'Euro', '', '€', 2, 'true', 1, NOW());
INSERT INTO document_type (id, number, name, description, is_default, user_creation, time_creation) VALUES
  (1, 'ER', 'Eingangsrechnung', '', 'true', 1, NOW()),
  (2, 'KA', 'Kasse', '', 'false', 1, NOW());
INSERT INTO assessment (id, number, name, description, user_creation, time_creation) VALUES
  (1, 'P', 'Prüfung', 'Bewertung für die Prüfung', 1, NOW());
INSERT INTO mandatory_client (id, number, name, description, user_creation, time_creation) VALUES
  (1, '1000', 'Musterverein e.V.', '', 1, NOW()),
  (2, '2000', 'Beispiel GmbH', '', 1, NOW());
INSERT INTO account_type (id, mandatory_client, kind, degree, main, open_item, number, name, description, user_creation, time_creation) VALUES
  (1, 1, 'Main', 'Main', NULL, 'false', 'SK', 'Sachkonten', '', 1, NOW()),
  (2, 1, 'Main', 'Contrahierter', NULL, 'true', 'KR', 'Kreditoren', '#Merkmale:Kreditoren', 1, NOW()),
  (3, 1, 'OpenItem', 'OpenItem', 2, 'false', 'OP-KR', 'Offene Posten Kreditoren', '', 1, NOW()),
  (4, 1, 'Main', 'Contrahierter', NULL, 'true', 'DB', 'Debitoren', '', 1, NOW()),
  (5, 1, 'OpenItem', 'DEBITOR', 4, 'false', 'OP-DB', 'Offene Posten Debitoren', '', 1, NOW()),
  (6, 1, 'Internal', 'Internal', 1, 'false', 'KST', 'Kostenstellen', '#Merkmale:Kostenstellen', 1, NOW()),
  (7, 2, 'Main', 'Main', NULL, 'false', 'SK', 'Sachkonten', '', 1, NOW());
INSERT INTO account (id, account_type, kind, use_open_items, main_account, number, name, description, term_start, terms, category, is_locked, user_creation, time_creation) VALUES
  (1, 1, 'Main', 'false', NULL, '1200', 'Bank', '', '2025-01-01', '', NULL, 'false', 1, NOW()),
  (2, 1, 'Main', 'false', NULL, '4200', 'Raumkosten', '', '2025-01-01', '', NULL, 'false', 1, NOW()),
  (3, 1, 'Main', 'false', NULL, '4900', 'Sonstige Kosten', '#Merkmale:Bereitstellung Konto für externes DMS=explizit Kreditor / Lieferant', '2025-01-01', '', NULL, 'true', 1, NOW()),
  (4, 1, 'Main', 'false', NULL, '8000', 'Erlöse', '', '2025-01-01', '', NULL, 'false', 1, NOW()),
  (5, 2, 'Main', 'true', NULL, '70001', 'Stadtwerke', '', '2025-01-01', '', 'Energie', 'false', 1, NOW()),
  (6, 2, 'Main', 'true', NULL, '70002', 'Bürobedarf GmbH', '', '2025-01-01', '', NULL, 'true', 1, NOW()),
  (7, 3, 'OpenItem', 'false', 5, 'RE-2025-001', 'Strom 2025', '', '2025-03-15', '14:2;30:0', NULL, 'false', 1, NOW()),
  (8, 3, 'OpenItem', 'false', 5, 'RE-2026-001', 'Strom 2026', '', '2026-01-20', '30:0', NULL, 'false', 1, NOW()),
  (9, 4, 'Main', 'true', NULL, '10001', 'Mitglied Meier', '#Merkmale:Bereitstellung Konto für externes DMS=explizit Kreditor / Lieferant', '2025-01-01', '', NULL, 'false', 1, NOW()),
  (10, 5, 'OpenItem', 'false', 9, 'MB-2026-01', 'Beitrag 2026', '', '2026-02-05', '14:0', NULL, 'false', 1, NOW()),
  (11, 6, 'Internal', 'false', NULL, '100', 'Verwaltung', '', '2025-01-01', '', NULL, 'false', 1, NOW()),
  (12, 7, 'Main', 'false', NULL, '1000', 'Kasse', '', '2025-01-01', '', NULL, 'false', 1, NOW()),
  (13, 7, 'Main', 'false', NULL, '6000', 'Aufwand', '', '2025-01-01', '', NULL, 'false', 1, NOW()),
  (14, 2, 'Main', 'true', NULL, '70003', 'Hausverwaltung Schmidt', '#Merkmale:Bereitstellung Konto für externes DMS=nicht bereitstellen', '2025-01-01', '', NULL, 'false', 1, NOW());
INSERT INTO accounting_circle (id, accounting_unit, assessment, document_type, id_canceled, source_reference, user_creation, time_creation) VALUES
  (1, 1, NULL, 1, NULL, 0, 1, NOW()),
  (2, 1, NULL, 2, NULL, 0, 1, NOW()),
  (3, 1, NULL, 1, NULL, 0, 1, NOW()),
  (4, 1, NULL, 2, NULL, 0, 1, NOW()),
  (5, 1, NULL, 2, NULL, 0, 1, NOW()),
  (6, 1, NULL, 2, 5, 0, 1, NOW()),
  (7, 1, NULL, 2, NULL, 0, 1, NOW());
INSERT INTO accounting_circle_data (id, circle, accounting_date, document_date, document_number, text, memo, user_creation, time_creation) VALUES
  (1, 1, '2025-03-15', '2025-03-12', 'RE-2025-001', 'Strom März', '', 1, NOW()),
  (2, 2, '2025-04-10', '2025-04-10', 'RE-2025-001', 'Zahlung Strom', '', 1, NOW()),
  (3, 3, '2026-01-20', '2026-01-18', 'RE-2026-001', 'Strom Januar', '', 1, NOW()),
  (4, 4, '2026-02-05', '2026-02-05', 'MB-2026-01', 'Mitgliedsbeitrag', '', 1, NOW()),
  (5, 5, '2026-02-28', '2026-02-28', 'K-17', 'Fehlbuchung', '', 1, NOW()),
  (6, 6, '2026-02-28', '2026-02-28', 'K-17', 'Storno Fehlbuchung', '', 1, NOW()),
  (7, 7, '2026-03-01', '2026-03-01', 'K-1', 'Kassenausgabe', '', 1, NOW());
INSERT INTO accounting_circle_row (id, circle, amount, accounting_unit, amount_accounting_unit, journal, user_creation, time_creation) VALUES
  (1, 1, 119.00, 1, 119.00, 1, 1, NOW()),
  (2, 2, 119.00, 1, 119.00, 2, 1, NOW()),
  (3, 3, 238.00, 1, 238.00, 3, 1, NOW()),
  (4, 4, 60.00, 1, 60.00, 4, 1, NOW()),
  (5, 5, 50.00, 1, 50.00, 5, 1, NOW()),
  (6, 6, 50.00, 1, 50.00, 6, 1, NOW()),
  (7, 7, 20.00, 1, 20.00, 7, 1, NOW());
INSERT INTO accounting_row_account (`row`, side, account, user_creation, time_creation) VALUES
  (1, 'Debit', 2, 1, NOW()), (1, 'Debit', 11, 1, NOW()), (1, 'Credit', 5, 1, NOW()), (1, 'Credit', 7, 1, NOW()),
  (2, 'Debit', 5, 1, NOW()), (2, 'Debit', 7, 1, NOW()), (2, 'Credit', 1, 1, NOW()),
  (3, 'Debit', 2, 1, NOW()), (3, 'Credit', 5, 1, NOW()), (3, 'Credit', 8, 1, NOW()),
  (4, 'Debit', 9, 1, NOW()), (4, 'Debit', 10, 1, NOW()), (4, 'Credit', 4, 1, NOW()),
  (5, 'Debit', 3, 1, NOW()), (5, 'Credit', 1, 1, NOW()),
  (6, 'Debit', 1, 1, NOW()), (6, 'Credit', 3, 1, NOW()),
  (7, 'Debit', 13, 1, NOW()), (7, 'Credit', 12, 1, NOW());
-- Drafts: one books the locked creditor 70002, one a new open item of 70001 that is not stored yet.
INSERT INTO dynamic_data (id, content, user_creation, time_creation) VALUES
  (1, '<circle unit="1" assessment="0" documentType="1" reference="0" user="1" accountingDate="2026-03-10T00:00:00" documentDate="2026-03-09T00:00:00" documentNumber="BB-7" text="Büromaterial" memo=""><row amount="45.00" unit="1" amountUnit="45.00"><account side="1" id="2" /><account side="-1" id="6" /></row></circle>', 1, NOW()),
  (2, '<circle unit="1" assessment="0" documentType="1" reference="0" user="1" accountingDate="2026-03-12T00:00:00" documentDate="2026-03-11T00:00:00" documentNumber="RE-2026-002" text="Strom Februar" memo=""><row amount="230.00" unit="1" amountUnit="230.00"><account side="1" id="2" /><account side="-1" id="5" /><account side="-1" main="5" number="RE-2026-002" name="Strom Februar" description="" termStart="2026-03-11T00:00:00" /></row></circle>', 1, NOW());
