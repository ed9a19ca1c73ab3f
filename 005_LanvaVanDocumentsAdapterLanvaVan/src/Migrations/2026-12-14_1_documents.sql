-- The documents of the default document adapter: each document with its data versions and its content
-- in chunks of at most 65535 bytes, the folders with their data versions, and the deletions of both.
CREATE TABLE document (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  size INT UNSIGNED NOT NULL,
  hash VARCHAR(128) NOT NULL,
  id_external_dms INT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE document_data (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  document INT NOT NULL,
  folder INT NOT NULL,
  name VARCHAR(100) NOT NULL,
  accounting_date DATE NULL,
  document_date DATE NULL,
  document_number VARCHAR(22) NOT NULL,
  order_number VARCHAR(22) NOT NULL,
  amount_gross INT NOT NULL,
  accounting_text VARCHAR(100) NOT NULL,
  accounting_hint VARCHAR(600) NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL,
  KEY (document)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE document_content (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  document INT NOT NULL,
  content BLOB NOT NULL,
  KEY (document)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE document_deletion (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  target INT NOT NULL UNIQUE,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE folder (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE folder_data (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  folder INT NOT NULL,
  parent INT NULL,
  name VARCHAR(255) NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL,
  KEY (folder)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
CREATE TABLE folder_deletion (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  target INT NOT NULL UNIQUE,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;
