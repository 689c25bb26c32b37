-- Tables of the blob store (BlobManager). Idempotent.
CREATE SCHEMA IF NOT EXISTS core;

CREATE TABLE IF NOT EXISTS core.blobs (
    hash varchar(40) PRIMARY KEY,
    mimetype varchar(150) NOT NULL,
    content bytea NOT NULL
);

CREATE TABLE IF NOT EXISTS core.blobreferences (
    id uuid PRIMARY KEY,
    hash varchar(40) NOT NULL REFERENCES core.blobs (hash),
    mimetype varchar(150) NOT NULL,
    name varchar(500),
    created timestamptz NOT NULL
);
