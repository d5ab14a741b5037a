-- The database and the login that the shipped settings (registry/) name.
CREATE DATABASE IF NOT EXISTS mas;
CREATE USER IF NOT EXISTS 'ccwatch'@'localhost' IDENTIFIED BY 'Watch2026';
GRANT ALL ON mas.* TO 'ccwatch'@'localhost';
