CREATE TABLE IF NOT EXISTS book (
    id TEXT PRIMARY KEY,
    group_id INTEGER,
    book_name TEXT,
    update_time INTEGER,
    user_id INTEGER,
    author TEXT,
    preface TEXT,
    subject INTEGER,
    grade INTEGER,
    cover_url TEXT,
    menus TEXT
);

CREATE TABLE IF NOT EXISTS presentation (
    sid TEXT PRIMARY KEY,
    name TEXT,
    group_id INTEGER,
    book_id TEXT,
    menu_id TEXT,
    update_time INTEGER,
    unzip_path TEXT,
    size INTEGER,
    app_version TEXT,
    is_synchro INTEGER,
    resource TEXT,
    resource_md5 TEXT
);
