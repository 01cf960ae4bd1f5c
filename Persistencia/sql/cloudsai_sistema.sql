-- cloudsai_sistema: the company groups, their companies, users and shifts.
CREATE TABLE company_groups (
    id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    acronym VARCHAR(50) NOT NULL
);

CREATE TABLE companies (
    id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    company_group_id BIGINT NOT NULL,
    torvavo_api_key VARCHAR(255) NOT NULL
);

CREATE TABLE users (
    id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    company_group_id BIGINT NOT NULL,
    name VARCHAR(255) NOT NULL,
    username VARCHAR(255) NOT NULL,
    status_id BIGINT NOT NULL
);

CREATE TABLE shifts (
    id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    company_id BIGINT NOT NULL,
    name VARCHAR(255) NOT NULL,
    entry_time TIME NOT NULL,
    departure_time TIME NOT NULL
);
