-- The payment objects: FinTS banking contacts with their data versions (the FinTS contact as XML),
-- banking accounts (DTA or FinTS), bank movements and their bookings, payment instructions with
-- their orders (transmissions), executions and bookings, payment settings and transfer protocols.
CREATE TABLE banking_contact_fints (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  mandatory_client INT NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE banking_contact_fints_deletion (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  target INT NOT NULL UNIQUE,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE banking_contact_fints_data (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  contact INT NOT NULL,
  data MEDIUMTEXT NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE banking_account (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  banking_type VARCHAR(10) NOT NULL,
  account INT NOT NULL,
  persistent_booking VARCHAR(5) NOT NULL,
  is_default VARCHAR(5) NOT NULL,
  contact INT NULL,
  data VARCHAR(600) NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE banking_account_deletion (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  target INT NOT NULL UNIQUE,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE bank_movement (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  account INT NULL,
  sort_code VARCHAR(11) NOT NULL,
  bank_account_number VARCHAR(34) NOT NULL,
  correspondent_sort_code VARCHAR(11) NOT NULL,
  correspondent_bank_account_number VARCHAR(34) NOT NULL,
  correspondent_name VARCHAR(512) NOT NULL,
  prima_nota_number VARCHAR(20) NOT NULL,
  transaction_type VARCHAR(50) NOT NULL,
  amount DECIMAL(15,2) NOT NULL,
  currency VARCHAR(3) NOT NULL,
  entry_date DATE NOT NULL,
  value_date DATE NOT NULL,
  end_to_end_id VARCHAR(35) NOT NULL,
  mandate VARCHAR(35) NOT NULL,
  creditor VARCHAR(35) NOT NULL,
  purpose_lines MEDIUMTEXT NOT NULL,
  balance DECIMAL(15,2) NOT NULL,
  balance_original DECIMAL(15,2) NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE bank_movement_booking (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  bank_movement INT NOT NULL,
  id_accounting_circle INT NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE bank_movement_booking_deletion (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  target INT NOT NULL UNIQUE,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE instruction (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  open_item INT NOT NULL,
  mandate INT NULL,
  date DATE NOT NULL,
  clearing DECIMAL(15,2) NOT NULL,
  paying DECIMAL(15,2) NOT NULL,
  target_name VARCHAR(100) NOT NULL,
  target_account_number VARCHAR(34) NOT NULL,
  target_bank VARCHAR(100) NOT NULL,
  target_bank_code_number VARCHAR(11) NOT NULL,
  target_bic VARCHAR(11) NOT NULL,
  target_iban VARCHAR(34) NOT NULL,
  target_owner VARCHAR(100) NOT NULL,
  source INT NOT NULL,
  uid VARCHAR(35) NOT NULL,
  ready_to_execute VARCHAR(5) NOT NULL,
  purpose VARCHAR(600) NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE instruction_deletion (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  target INT NOT NULL UNIQUE,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE instruction_order (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  instruction INT NOT NULL,
  transmission_time DATETIME NOT NULL,
  execution_date DATE NOT NULL,
  note VARCHAR(600) NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE instruction_execution (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  instruction INT NOT NULL,
  bank_movement INT NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE instruction_booking (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  instruction INT NOT NULL,
  contra INT NOT NULL,
  id_accounting_circle INT NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE payment_setting (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  mandatory_client INT NOT NULL,
  difference INT NULL,
  payment INT NULL,
  tax_office INT NULL,
  creditor_id VARCHAR(35) NULL,
  mandates INT NULL,
  four_eyes_principle VARCHAR(5) NOT NULL,
  dialog_instruction_after_booking VARCHAR(5) NOT NULL,
  dialog_payout_after_booking VARCHAR(5) NOT NULL,
  template_payout_receipt VARCHAR(100) NULL,
  dialog_acceptance_after_booking VARCHAR(5) NOT NULL,
  template_acceptance_receipt VARCHAR(100) NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE payment_setting_deletion (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  target INT NOT NULL UNIQUE,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE transfer_protocol (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  banking_type VARCHAR(10) NOT NULL,
  banking_account INT NOT NULL,
  banking_contact INT NULL,
  transfer_information MEDIUMTEXT NOT NULL,
  file_information VARCHAR(600) NOT NULL,
  hash VARCHAR(600) NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
