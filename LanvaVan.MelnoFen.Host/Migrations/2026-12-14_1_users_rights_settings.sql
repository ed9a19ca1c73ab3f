-- Users with their data versions, rights and settings of the framework.
-- The default user (id 1) created itself and is therefore the administrator: login "admin", password "LanvaVan1!".
CREATE TABLE `user` (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  login VARCHAR(32) NOT NULL UNIQUE,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE user_deletion (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  target INT NOT NULL UNIQUE,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE user_data (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `user` INT NOT NULL,
  pass_hash VARCHAR(27) NOT NULL,
  fore_name VARCHAR(100) NOT NULL,
  sur_name VARCHAR(100) NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `authorization` (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `user` INT NOT NULL,
  path VARCHAR(255) NOT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE authorization_deletion (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  target INT NOT NULL UNIQUE,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE setting (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  name VARCHAR(255) NOT NULL,
  `user` INT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE setting_data (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  setting INT NOT NULL,
  array_index INT NOT NULL,
  value TEXT NULL,
  user_creation INT NOT NULL,
  time_creation DATETIME NOT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

INSERT INTO `user` (id, login, user_creation, time_creation) VALUES (1, 'admin', 1, NOW());
INSERT INTO user_data (`user`, pass_hash, fore_name, sur_name, user_creation, time_creation) VALUES (1, 'ybXwOAvXJzo1hQJlygeFalqvYTI', '', 'Administrator', 1, NOW());
