-- Payment data for the tests and to try the program (load after lanvavan.sql): the FinTS contact of client
-- 1000 at the stand-in bank with its banking account on 1200 (Bank), three stored bank movements (the first
-- booked), two transmitted instructions to Stadtwerke (the first executed and booked), the settings and the
-- protocol of a statement fetch.
-- For allocating and booking (parts 006 and 007): the opening balance of 1200, the second bank account 1210 with
-- its file banking account (statements in tests/data/statement-1210.*), the clarification account 79999 as the
-- settings' payment account, an instruction that the stand-in bank executed in December and three instructions
-- ready to be sent (transfers from 1200 by FinTS and from 1210 by file, a direct debit to 1210).
INSERT INTO account (id, account_type, kind, use_open_items, main_account, number, name, description, term_start, terms, category, is_locked, user_creation, time_creation) VALUES
  (101, 1, 'Main', 'false', NULL, '1210', 'Bank ING', '', '2025-01-01', '', NULL, 'false', 1, NOW()),
  (102, 1, 'Main', 'false', NULL, '9000', 'Saldenvorträge', '', '2025-01-01', '', NULL, 'false', 1, NOW()),
  (103, 2, 'Main', 'true', NULL, '79999', 'Zahlungen in Klärung', '', '2025-01-01', '', NULL, 'false', 1, NOW());
INSERT INTO accounting_circle (id, accounting_unit, assessment, document_type, id_canceled, source_reference, user_creation, time_creation) VALUES
  (101, 1, NULL, 2, NULL, 0, 1, NOW());
INSERT INTO accounting_circle_data (id, circle, accounting_date, document_date, document_number, text, memo, user_creation, time_creation) VALUES
  (101, 101, '2024-12-31', '2024-12-31', 'EB-2025', 'Saldovortrag Bank', '', 1, NOW());
INSERT INTO accounting_circle_row (id, circle, amount, accounting_unit, amount_accounting_unit, journal, user_creation, time_creation) VALUES
  (101, 101, 2619.00, 1, 2619.00, 101, 1, NOW());
INSERT INTO accounting_row_account (`row`, side, account, user_creation, time_creation) VALUES
  (101, 'Debit', 1, 1, NOW()), (101, 'Credit', 102, 1, NOW());
INSERT INTO banking_contact_fints (id, mandatory_client, user_creation, time_creation) VALUES (1, 1, 1, NOW());
INSERT INTO banking_contact_fints_data (id, contact, data, user_creation, time_creation) VALUES
  (1, 1, '<FinContact name="Musterverein Commerzbank" bankCode="37040044" userId="musterverein" synchronised="true"><BPD bankName="Commerzbank" cutoff="90" segments="HKKAZ HKCAZ HKCCS HKDSE" painFormats="pain.001.001.03 pain.008.001.02" /><UPD><Account acctNo="0532013000" bankCode="37040044" iban="DE89370400440532013000" bic="COBADEFFXXX" holder="Musterverein e.V." name="Girokonto" ccy="EUR" typeClass="GIRO" allowed="HKKAZ HKCAZ HKCCS HKDSE" /></UPD></FinContact>', 1, NOW());
INSERT INTO banking_account (id, banking_type, account, persistent_booking, is_default, contact, data, user_creation, time_creation) VALUES
  (1, 'FinTs', 1, 'false', 'true', 1, '0532013000;GIRO;EUR', 1, NOW()),
  (2, 'Dta', 101, 'false', 'false', NULL, 'Girokonto ING;Musterverein e.V.;50010517;5407324931;ING-DiBa;DE44500105175407324931;INGDDEFFXXX;3.0', 1, NOW());
INSERT INTO bank_movement (id, account, sort_code, bank_account_number, correspondent_sort_code, correspondent_bank_account_number, correspondent_name, prima_nota_number,
    transaction_type, amount, currency, entry_date, value_date, end_to_end_id, mandate, creditor, purpose_lines, balance, balance_original, user_creation, time_creation) VALUES
  (1, 1, '37040044', '0532013000', 'BYLADEM1001', 'DE02120300000000202051', 'Stadtwerke', '9305', 'SEPA-UEBERWEISUNG', -119.00, 'EUR', '2025-04-10', '2025-04-10',
    'A1B2C3D4', '', '', 'RE-2025-001 Strom 2025 A1B2C3D4', 2500.00, 2500.00, 1, '2025-04-11 07:00:00'),
  (2, 1, '37040044', '0532013000', 'INGDDEFFXXX', 'DE12500105170648489890', 'Meier, Hans', '', 'SEPA-GUTSCHRIFT', 60.00, 'EUR', '2026-02-06', '2026-02-06',
    'NOTPROVIDED', '', '', 'Mitgliedsbeitrag MB-2026-01 Meier', 2560.00, 2560.00, 1, '2026-02-11 07:00:00'),
  (3, 1, '37040044', '0532013000', 'INGDDEFFXXX', 'DE02500105170137075030', 'Buerobedarf GmbH', '', 'SEPA-LASTSCHRIFT', -45.50, 'EUR', '2026-02-10', '2026-02-10',
    'BB-7-2026', 'BB-MANDAT-01', 'DE98ZZZ09999999999', 'Rechnung BB-7 Bueromaterial Februar', 2514.50, 2514.50, 1, '2026-02-11 07:00:00');
INSERT INTO bank_movement_booking (id, bank_movement, id_accounting_circle, user_creation, time_creation) VALUES (1, 1, 2, 1, NOW());
INSERT INTO instruction (id, open_item, mandate, date, clearing, paying, target_name, target_account_number, target_bank, target_bank_code_number, target_bic, target_iban,
    target_owner, source, uid, ready_to_execute, purpose, user_creation, time_creation) VALUES
  (1, 7, NULL, '2025-04-08', -119.00, -119.00, 'Stadtwerke', '', 'Deutsche Kreditbank Berlin', '', 'BYLADEM1001', 'DE02120300000000202051', 'Stadtwerke', 1, 'A1B2C3D4', 'true',
    'RE-2025-001 Strom 2025', 1, NOW()),
  (2, 8, NULL, '2026-02-18', -238.00, -238.00, 'Stadtwerke', '', 'Deutsche Kreditbank Berlin', '', 'BYLADEM1001', 'DE02120300000000202051', 'Stadtwerke', 1, '9F8E7D6C', 'true',
    'RE-2026-001 Strom 2026, Kd. 4711', 1, NOW()),
  (3, 8, NULL, '2026-12-01', -40.00, -40.00, 'Stadtwerke', '', 'Deutsche Kreditbank Berlin', '', 'BYLADEM1001', 'DE02120300000000202051', 'Stadtwerke', 1, 'C0FFEE07', 'true',
    'RE-2026-001 Abschlag Dezember', 1, NOW()),
  (4, 8, NULL, '2026-12-18', -50.00, -50.00, 'Stadtwerke', '', 'Deutsche Kreditbank Berlin', '', 'BYLADEM1001', 'DE02120300000000202051', 'Stadtwerke', 1, 'E1E2E3E4', 'true',
    'RE-2026-001 Abschlag Januar', 1, NOW()),
  (5, 8, NULL, '2026-12-18', -25.00, -25.00, 'Stadtwerke', '', 'Deutsche Kreditbank Berlin', '', 'BYLADEM1001', 'DE02120300000000202051', 'Stadtwerke', 101, 'F1F2F3F4', 'true',
    'RE-2026-001 Zaehlerwechsel', 1, NOW()),
  (6, 10, 11, '2026-12-18', 60.00, 60.00, 'Meier, Hans', '', 'ING-DiBa', '', 'INGDDEFFXXX', 'DE12500105170648489890', 'Meier, Hans', 101, 'A5A5A5A5', 'true',
    'MB-2026-01 Mitgliedsbeitrag', 1, NOW());
INSERT INTO instruction_order (id, instruction, transmission_time, execution_date, note, user_creation, time_creation) VALUES
  (1, 1, '2025-04-08 10:15:00', '2025-04-10', '', 1, NOW()),
  (2, 2, '2026-02-18 09:30:00', '2026-02-20', '', 1, NOW()),
  (3, 3, '2026-12-01 09:00:00', '2026-12-03', '', 1, NOW());
INSERT INTO instruction_execution (id, instruction, bank_movement, user_creation, time_creation) VALUES (1, 1, 1, 1, NOW());
INSERT INTO instruction_booking (id, instruction, contra, id_accounting_circle, user_creation, time_creation) VALUES (1, 1, 7, 2, 1, NOW());
INSERT INTO payment_setting (id, mandatory_client, difference, payment, tax_office, creditor_id, mandates, four_eyes_principle, dialog_instruction_after_booking,
    dialog_payout_after_booking, template_payout_receipt, dialog_acceptance_after_booking, template_acceptance_receipt, user_creation, time_creation) VALUES
  (1, 1, 4, 103, NULL, 'DE98ZZZ09999999999', 6, 'false', 'false', 'false', NULL, 'false', NULL, 1, NOW());
INSERT INTO transfer_protocol (id, banking_type, banking_account, banking_contact, transfer_information, file_information, hash, user_creation, time_creation) VALUES
  (1, 'FinTs', 1, 1, 'Dialog mit Bank 37040044 (Musterverein Commerzbank)\nHKKAZ gesendet für Konto DE89370400440532013000\nHIRMS 0020 Auftrag ausgeführt.\n', '', '', 1, NOW());
