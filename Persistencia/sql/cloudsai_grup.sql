-- The company group's own database, cloudsai_<acronym in lower case>: clock-in records and remarks.
CREATE TABLE entries (
    id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    company_id BIGINT NOT NULL,
    status_id BIGINT NOT NULL,
    user_id BIGINT NOT NULL,
    shift_id BIGINT NOT NULL,
    date DATE NOT NULL,
    entry_time TIME NOT NULL,
    departure_time TIME NULL,
    departure_reason VARCHAR(255) NULL
);

CREATE TABLE comments (
    id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    user_id BIGINT NOT NULL,
    date DATE NOT NULL,
    hours FLOAT NOT NULL,
    text TEXT NOT NULL
);
