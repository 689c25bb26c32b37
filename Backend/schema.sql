-- Tables of the message bots module. Idempotent: safe to run on every start.
-- The module connects with search_path core,public, so unqualified names resolve to core.

CREATE SCHEMA IF NOT EXISTS core;
CREATE SCHEMA IF NOT EXISTS wecdb;

-- Messages (MessageRepository)

CREATE TABLE IF NOT EXISTS core.messages (
    id uuid PRIMARY KEY,
    creationtime timestamptz NOT NULL,
    direction varchar(10) NOT NULL,
    sender text NOT NULL,
    recipient text NOT NULL,
    subject text,
    body text,
    mimetype varchar(150),
    bodytext text,
    cc text,
    bcc text,
    status smallint NOT NULL,
    statustime timestamptz,
    sendmode smallint,
    error text,
    providertype varchar(50),
    providersettings text,
    channel varchar(50),
    providerid text,
    refproviderid text[],
    requestid uuid,
    inboxid varchar(40),
    outboxid varchar(40),
    normalizedsender text,
    normalizedrecipient text
);

CREATE TABLE IF NOT EXISTS core.messages_attachments (
    messageid uuid NOT NULL REFERENCES core.messages (id) ON DELETE CASCADE,
    filename text,
    fileuri text NOT NULL,
    mimetype varchar(150),
    PRIMARY KEY (messageid, fileuri)
);

-- Message threads (MessageThreadRepository; archived is read by MessageRepository)

CREATE TABLE IF NOT EXISTS core.messagethreads (
    id varchar(40) PRIMARY KEY,
    name text,
    lastactivity timestamptz,
    archived boolean NOT NULL DEFAULT false
);

CREATE TABLE IF NOT EXISTS core.messagethreads_messages (
    threadid varchar(40) NOT NULL REFERENCES core.messagethreads (id) ON DELETE CASCADE,
    messageid uuid NOT NULL,
    entrydate timestamp,
    PRIMARY KEY (threadid, messageid)
);

CREATE TABLE IF NOT EXISTS core.messagethreads_participants (
    threadid varchar(40) NOT NULL REFERENCES core.messagethreads (id) ON DELETE CASCADE,
    participantid text NOT NULL,
    alias text,
    entrydate timestamp,
    PRIMARY KEY (threadid, participantid)
);

-- Inboxes and outboxes (MessageInboxRepository, MessageOutboxRepository)

CREATE TABLE IF NOT EXISTS core.messageinboxes (
    id varchar(40) PRIMARY KEY,
    displayname text,
    providertype varchar(50),
    settings text,
    lastoccur timestamptz,
    lastmessageid text,
    error text
);

CREATE TABLE IF NOT EXISTS core.messageoutboxes (
    id varchar(40) PRIMARY KEY,
    displayname text,
    providertype varchar(50),
    settings text,
    lastoccur timestamptz,
    error text
);

-- Bot requests (MessageBotRequestRepository)

CREATE TABLE IF NOT EXISTS core.objectrequests (
    id uuid PRIMARY KEY,
    upgradecode varchar(38) NOT NULL,
    requesttime timestamptz NOT NULL,
    username text
);

CREATE TABLE IF NOT EXISTS core.objectrequests_parameters (
    requestid uuid NOT NULL REFERENCES core.objectrequests (id) ON DELETE CASCADE,
    name text,
    value text,
    sequence integer NOT NULL,
    PRIMARY KEY (requestid, sequence)
);

-- Schedules (ScheduleRepository; ids come from the sequence through NextId)

CREATE SEQUENCE IF NOT EXISTS core.messagebotschedules_id_seq AS integer;

CREATE TABLE IF NOT EXISTS core.messagebotschedules (
    id integer PRIMARY KEY,
    description varchar(150),
    messagebotupgradecode varchar(38) NOT NULL,
    enabled boolean NOT NULL,
    starttime timestamptz NOT NULL,
    lastoccur timestamptz,
    repeatkind smallint NOT NULL,
    repeatvalue smallint NOT NULL,
    repeatday smallint NOT NULL,
    repeatdaysofweek varchar(13)
);

CREATE TABLE IF NOT EXISTS core.messagebotschedules_parameters (
    scheduleid integer NOT NULL REFERENCES core.messagebotschedules (id) ON DELETE CASCADE,
    name varchar(50) NOT NULL,
    value text,
    PRIMARY KEY (scheduleid, name)
);

-- Exchange log (ExchangeLogger)

CREATE TABLE IF NOT EXISTS wecdb.logentry (
    id bigserial PRIMARY KEY,
    logtime timestamptz NOT NULL DEFAULT now(),
    type smallint NOT NULL,
    source varchar(100),
    category varchar(100),
    username text,
    worksessionid bigint,
    description text NOT NULL,
    details text,
    messageid numeric
);

-- Blob store (BlobManager)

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
