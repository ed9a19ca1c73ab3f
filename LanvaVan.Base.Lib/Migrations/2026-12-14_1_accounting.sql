-- The accounting model: clients, accounting units, document types, assessments, account types, accounts,
-- booked circles with their data versions, rows and row accounts, and the drafts kept as dynamic data.
CREATE TABLE mandatory_client (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  number VARCHAR(22) NOT NULL,
  name VARCHAR(100) NOT NULL,
  description VARCHAR(600) NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE mandatory_client_deletion (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  target INT NOT NULL UNIQUE,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE accounting_unit (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  currency_symbol VARCHAR(5) NOT NULL,
  decimals INT NOT NULL,
  is_default VARCHAR(5) NOT NULL,
  number VARCHAR(22) NOT NULL,
  name VARCHAR(100) NOT NULL,
  description VARCHAR(600) NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE accounting_unit_deletion (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  target INT NOT NULL UNIQUE,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE document_type (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  is_default VARCHAR(5) NOT NULL,
  number VARCHAR(22) NOT NULL,
  name VARCHAR(100) NOT NULL,
  description VARCHAR(600) NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE document_type_deletion (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  target INT NOT NULL UNIQUE,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE assessment (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  number VARCHAR(22) NOT NULL,
  name VARCHAR(100) NOT NULL,
  description VARCHAR(600) NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE assessment_deletion (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  target INT NOT NULL UNIQUE,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE account_type (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  mandatory_client INT NOT NULL,
  kind VARCHAR(10) NOT NULL,
  degree VARCHAR(20) NOT NULL,
  main INT NULL,
  open_item VARCHAR(5) NOT NULL,
  number VARCHAR(22) NOT NULL,
  name VARCHAR(100) NOT NULL,
  description VARCHAR(600) NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE account_type_deletion (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  target INT NOT NULL UNIQUE,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE account (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  account_type INT NOT NULL,
  kind VARCHAR(10) NOT NULL,
  use_open_items VARCHAR(5) NOT NULL,
  main_account INT NULL,
  term_start DATE NOT NULL,
  terms VARCHAR(100) NOT NULL,
  category VARCHAR(100) NULL,
  is_locked VARCHAR(5) NOT NULL,
  number VARCHAR(22) NOT NULL,
  name VARCHAR(100) NOT NULL,
  description VARCHAR(600) NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE account_deletion (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  target INT NOT NULL UNIQUE,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE accounting_circle (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  accounting_unit INT NOT NULL,
  assessment INT NULL,
  document_type INT NULL,
  id_canceled INT NULL,
  source_reference INT NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE accounting_circle_data (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  circle INT NOT NULL,
  accounting_date DATE NOT NULL,
  document_date DATE NOT NULL,
  document_number VARCHAR(22) NOT NULL,
  text VARCHAR(100) NOT NULL,
  memo VARCHAR(600) NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE accounting_circle_row (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  circle INT NOT NULL,
  amount DECIMAL(15,2) NOT NULL,
  accounting_unit INT NOT NULL,
  amount_accounting_unit DECIMAL(15,2) NOT NULL,
  journal INT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE accounting_row_account (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `row` INT NOT NULL,
  side VARCHAR(6) NOT NULL,
  account INT NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE dynamic_data (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  content MEDIUMTEXT NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE dynamic_data_deletion (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  target INT NOT NULL UNIQUE,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
